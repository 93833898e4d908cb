/*
 * One numbered row of the invite reward overview: the value with a plus sign, the currency sprite
 * and a check mark once the reward is done.
 */
using UnityEngine;
using UnityEngine.UI;
using TinyArmies;
using TinyArmies.UI;

public class UILeagueRewardEntry : MonoBehaviour
{
	[SerializeField]
	private Text counterText;

	[SerializeField]
	private Text rewardValueText;

	[SerializeField]
	private Image rewardBackgroundImage;

	[SerializeField]
	private Image rewardDoneCheckMarkImage;

	[SerializeField]
	private Image rewardImage;

	public void Init(int counter, Reward reward, bool isDone)
	{
		counterText.text = counter.ToString();
		// The background shows only on even counters, so rows 2, 4 and 6 have it and rows 1, 3 and
		// 5 do not, giving alternating stripes.
		rewardBackgroundImage.enabled = (counter % 2 == 0);
		rewardDoneCheckMarkImage.enabled = isDone;
		rewardValueText.text = "+" + reward.GetRewardValue();
		rewardImage.sprite = SpritePool.Instance.GetCurrencySprite(reward.RewardType);
	}
}
