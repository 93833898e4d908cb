/*
 * One card of the league invite grid, tied to a numbered invite slot. Init sets it up from the
 * slot's state and reward: a rewarded slot shows only the check sprite, any other slot shows the
 * share app icon, the reward icon and a short value, and only an open slot can be pressed.
 * Pressing invite shares a landing link through the first installed app among WhatsApp, Facebook
 * Messenger and the native share sheet. It then marks the slot as checking, shows the overlay and
 * opens a processing feedback screen a second later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
	public class UILeagueInviteEntry : MonoBehaviour
	{
		[SerializeField]
		private Image imageCardState;

		[SerializeField]
		private Image imageGoldReward;

		[SerializeField]
		private Image imageRubiesReward;

		[SerializeField]
		private Image imageGlobesReward;

		[SerializeField]
		private Text textReward;

		[SerializeField]
		private Button buttonInvite;

		[SerializeField]
		private Sprite spriteWhatsApp;

		[SerializeField]
		private Sprite spriteFacebookMessenger;

		[SerializeField]
		private Sprite spriteChecked;

		[SerializeField]
		private Sprite spriteNativeShare;

		[SerializeField]
		private GameObject gameObjectRewardImages;

		[SerializeField]
		private GameObject gameObjectChechingOverlay;

		/// <summary>
		/// Slot index given by Init; ActionInvite uses it to mark this slot as checking.
		/// </summary>
		private int slotID;

		public void ActionInvite()
		{
			// The shared link is the influencer landing page with the server user id appended.
			string baseURL = Balancing.Instance.GetInfluencerLandingPage() + GameState.Instance.UserIdFromServer;
			int leagueTeamId = LeagueController.GetLeagueTeamId();
			LeagueTeam leagueTeamById = Balancing.Instance.GetLeagueTeamById(leagueTeamId);
			// Without a known team nothing is shared, and the slot state and overlay stay
			// unchanged.
			if (leagueTeamById == null)
			{
			    return;
			}
			string caption = ScriptLocalization.Get("InfluencerVideo.Share.Caption");
			string message = ScriptLocalization.Get("InfluencerVideo.Share.Message").Replace("[Name]", leagueTeamById.TeamName);
			// Same app order as SetMessengerImage, so the icon on the card matches the app that
			// opens.
			if (AppPackageController.Instance.IsWhatsAppInstalled)
			{
				ShareController.Instance.WhatsAppShare(caption, message, baseURL);
			}
			else if (AppPackageController.Instance.IsFacebookMessengerInstalled)
			{
				ShareController.Instance.FacebookShare(caption, message, baseURL);
			}
			else
			{
				ShareController.Instance.NativeShare(caption, message, baseURL);
			}
			LeagueController.SetInviteSlotState(LeagueController.InviteState.Checking, slotID);
			SetCheckingOverlay(true);
			// Invoke looks the method up by its name string, so a rename of
			// OpenInviteProcessingFeedback must change this string too.
			Invoke("OpenInviteProcessingFeedback", 1f);
		}

		private void OpenInviteProcessingFeedback()
		{
			UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.LeagueInviteProcessing, null, null);
		}

		public void Init(LeagueController.InviteState state, int slotId, Reward reward)
		{
			slotID = slotId;
			// Rewarded slots hide the reward text and icons and show only the check sprite set
			// below.
			textReward.gameObject.SetActive(state != LeagueController.InviteState.Rewarded);
			gameObjectRewardImages.SetActive(state != LeagueController.InviteState.Rewarded);
			buttonInvite.interactable = (state == LeagueController.InviteState.Open);
			if (state != LeagueController.InviteState.Rewarded)
			{
				SetMessengerImage();
				SetRewardImage(reward);
				string text = reward.RewardValue.ToString();
				// Integer division drops the remainder: 2500 shows as "2k", 999 stays "999".
				if (reward.RewardValue >= 1000)
				{
					text = reward.RewardValue / 1000 + "k";
				}
				textReward.text = text;
			}
			else
			{
				imageCardState.sprite = spriteChecked;
			}
            // Checking slots keep their reward display but also get the overlay, so a reopened
            // grid shows a pending invite (and no longer one whose check ended).
            SetCheckingOverlay(state == LeagueController.InviteState.Checking);
		}

		private void SetMessengerImage()
		{
			if (AppPackageController.Instance.IsWhatsAppInstalled)
			{
				imageCardState.sprite = spriteWhatsApp;
			}
			else if (AppPackageController.Instance.IsFacebookMessengerInstalled)
			{
				imageCardState.sprite = spriteFacebookMessenger;
			}
			else
			{
				imageCardState.sprite = spriteNativeShare;
			}
		}

		private void SetRewardImage(Reward reward)
		{
			// Any other reward type leaves the three images as they were.
			switch (reward.RewardType)
			{
			case RewardType.Gold:
				imageGoldReward.gameObject.SetActive(true);
				imageRubiesReward.gameObject.SetActive(false);
				imageGlobesReward.gameObject.SetActive(false);
				break;
			case RewardType.Rubies:
				imageGoldReward.gameObject.SetActive(false);
				imageRubiesReward.gameObject.SetActive(true);
				imageGlobesReward.gameObject.SetActive(false);
				break;
			case RewardType.Globes:
				imageGoldReward.gameObject.SetActive(false);
				imageRubiesReward.gameObject.SetActive(false);
				imageGlobesReward.gameObject.SetActive(true);
				break;
			}
		}

		private void SetCheckingOverlay(bool active)
		{
			// The overlay may be left unassigned; then this does nothing.
			if (gameObjectChechingOverlay != null)
			{
				gameObjectChechingOverlay.SetActive(active);
			}
		}
	}
}
