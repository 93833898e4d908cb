using Enums;
using UnityEngine;

namespace TinyArmies.Tutorial
{
	/// <summary>
	/// The tutorial's progress, kept in prefs: its step and the dialog shown within it. The tutorial
	/// runs until StepCount steps are done; each step may have a hint for the battle overlay.
	/// </summary>
	public class TutorialController : MonoBehaviour
	{
		public static TutorialController Instance;

		public int StepCount = 8;
		public HintType[] StepHints = new HintType[0];

		public int CurrentTutorialStep { get { return PlayerPrefs.GetInt("TutorialStep", 0); } }
		public int CurrentDialogIndex { get { return PlayerPrefs.GetInt("TutorialDialogIndex", 0); } }
		public bool IsInTutorial { get { return CurrentTutorialStep < StepCount; } }

		public HintType GetCurrentHint()
		{
			int step = CurrentTutorialStep;
			return IsInTutorial && step < StepHints.Length ? StepHints[step] : HintType.None;
		}

		void Awake()
		{
			Instance = this;
		}
	}
}
