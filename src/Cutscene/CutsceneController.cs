using TinyArmies.UI;
using UnityEngine;

namespace TinyArmies.Cutscene
{
	/// <summary>
	/// Plays the cutscene on the way to a screen for Duration seconds; the player may abort it, which
	/// raises OnCutsceneAborted with that screen (the screen then opens at once).
	/// </summary>
	public class CutsceneController : MonoBehaviour
	{
		public static CutsceneController Instance;

		public delegate void OnCutsceneAbortedHandler(GameScreen screen);
		public static event OnCutsceneAbortedHandler OnCutsceneAborted;

		public float Duration = 2f;
		[SerializeField]
		private GameObject cutscene;
		private GameScreen targetScreen;

		public void ShowCutscene(GameScreen screen)
		{
			targetScreen = screen;
			cutscene.SetActive(true);
			Invoke("HideCutscene", Duration);
		}

		/// <summary>The abort button.</summary>
		public void ActionAbort()
		{
			CancelInvoke("HideCutscene");
			HideCutscene();
			if (OnCutsceneAborted != null)
			{
				OnCutsceneAborted(targetScreen);
			}
		}

		private void HideCutscene()
		{
			cutscene.SetActive(false);
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
