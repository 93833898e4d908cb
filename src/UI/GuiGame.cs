using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	/// <summary>
	/// The battle's game screen (from the game UI scene): the in-game buttons, one live mission button
	/// per LiveMissionType (empty where a mission has none), on only while its mission runs, and the
	/// player's feedback text, shown for FeedbackSeconds.
	/// </summary>
	public class GuiGame : MonoBehaviour
	{
		public static GuiGame Instance;

		public float FeedbackSeconds = 2f;
		[SerializeField]
		private GameObject inGameButtons;
		[SerializeField]
		private GameObject[] liveMissionButtons = new GameObject[0];
		[SerializeField]
		private Text feedbackText;

		/// <summary>The in-game buttons are shown and take input.</summary>
		public bool InGameButtonsAvailable
		{
			get { return inGameButtons.activeSelf; }
			set { inGameButtons.SetActive(value); }
		}

		/// <summary>Shows the buttons; after a respawn the last life's feedback text goes.</summary>
		public void InitButtons(bool afterRespawn)
		{
			InGameButtonsAvailable = true;
			SetButtonActivity(false);
			if (afterRespawn)
			{
				feedbackText.gameObject.SetActive(false);
			}
		}

		/// <summary>The running live mission's button on (GUIController.CurrentLiveMissionType), the others off; all off when hidden.</summary>
		public void SetButtonActivity(bool hidden)
		{
			for (int i = 0; i < liveMissionButtons.Length; i++)
			{
				if (liveMissionButtons[i] != null)
				{
					liveMissionButtons[i].SetActive(!hidden && i == (int)GUIController.Instance.CurrentLiveMissionType);
				}
			}
		}

		public void ShowPlayerFeedbackText(string text)
		{
			feedbackText.text = text;
			feedbackText.gameObject.SetActive(true);
			CancelInvoke("HideFeedbackText");
			Invoke("HideFeedbackText", FeedbackSeconds);
		}

		/// <summary>The potion button opens the potion wheel.</summary>
		public void ActionOpenPotionWheel()
		{
			MainUIController.Instance.ShowPotionWheel();
		}

		public bool IsPotionWheelOpen()
		{
			return MainUIController.Instance.IsPotionWheelOpen;
		}

		private void HideFeedbackText()
		{
			feedbackText.gameObject.SetActive(false);
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
