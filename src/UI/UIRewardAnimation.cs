using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	/// <summary>
	/// Reward icons that fly from where the animation was made to a counter, 0.1 s after one another;
	/// the animation goes when the last one has arrived.
	/// </summary>
	public class UIRewardAnimation : MonoBehaviour
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private Sprite goldSprite;

		[SerializeField]
		private float flyDuration = 1.5f;

		/// <summary>count icons fly to target; isGold shows them with the gold sprite.</summary>
		public void InitAnimation(Vector3 target, int count, bool isGold)
		{
			if (isGold) icon.sprite = goldSprite;
			Transform[] icons = new Transform[count];
			for (int i = 0; i < count; i++)
			{
				icons[i] = i == 0 ? icon.transform : Instantiate(icon.gameObject, icon.transform.parent).transform;
			}
			for (int i = 0; i < count; i++)
			{
				Tweener tweener = icons[i].DOPath(new[] { target }, flyDuration).SetDelay(i * 0.1f);
				if (i == count - 1) tweener.OnComplete(() => Destroy(gameObject));
			}
		}
	}
}
