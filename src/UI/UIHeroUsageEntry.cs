using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	/// <summary>
	/// One row of the hero usage: the hero's name and its share of the play time as text and fill.
	/// </summary>
	public class UIHeroUsageEntry : MonoBehaviour
	{
		[SerializeField]
		private Text heroNameText;
		[SerializeField]
		private Text shareText;
		[SerializeField]
		private Image shareFillImage;

		public void Init(Hero.Hero hero, float share)
		{
			heroNameText.text = hero.Name;
			shareText.text = Mathf.RoundToInt(share) + " %";
			shareFillImage.fillAmount = share / 100f;
		}
	}
}
