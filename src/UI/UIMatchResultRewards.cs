using DG.Tweening;
using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The rewards part of the match result dialog: when it shows, its gold icon grows in; then it
	/// tells where the icon is, so the gold can fly on from there to the gold counter.
	/// </summary>
	public class UIMatchResultRewards : MonoBehaviour
	{
		public delegate void OnMatchResultRewardAnimationFinishHandler(Vector3 startPosition);
		public static event OnMatchResultRewardAnimationFinishHandler OnMatchResultRewardAnimationFinish;

		[SerializeField]
		private Transform goldIcon;

		[SerializeField]
		private float animationDuration = 1f;

		private void OnEnable()
		{
			goldIcon.localScale = Vector3.zero;
			goldIcon.DOScale(Vector3.one, animationDuration).OnComplete(() =>
			{
				if (OnMatchResultRewardAnimationFinish != null) OnMatchResultRewardAnimationFinish(goldIcon.position);
			});
		}
	}
}
