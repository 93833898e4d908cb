/*
 * Shows the tutorial hint reported by TutorialController whenever the panel is enabled, setting
 * the header text and the attack or energy content, and closes at once when the hint is None.
 * Closing unfreezes the swarms, raises OnHintPanelClosed with the hint type and lets GUIController
 * hide the panel. With an animator, CloseHint plays the idle trigger and closes 1 s later.
 */
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	public class GUIHintPanel : MonoBehaviour
	{
		public delegate void OnHintPanelClosedHandler(Enums.HintType hintType);
		public static event OnHintPanelClosedHandler OnHintPanelClosed;
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private Text textHint;
		[SerializeField]
		private GameObject contentHintAttack;
		[SerializeField]
		private GameObject contentHintEnergy;
		/// <summary>
		/// Read again on each enable and passed to OnHintPanelClosed when closing.
		/// </summary>
		private Enums.HintType currentHint;

		public void CloseHint()
		{
			if (animator != null)
			{
				animator.SetTrigger("StartIdle");
				Invoke("Close", 1f);
			}
			else
			{
				Close();
			}
		}

		private void OnEnable()
		{
			currentHint = TutorialController.Instance.GetCurrentHint();
			if (currentHint == Enums.HintType.None)
			{
				Close();
			}
			else
			{
				ShowHint();
			}
		}

		private void Close()
		{
			SwarmsController.Instance.FrezzeSwarms(false);
			if (OnHintPanelClosed != null)
			{
				OnHintPanelClosed(currentHint);
			}
			GUIController.Instance.CloseHint();
        }

		private void ShowHint()
		{
			contentHintAttack.SetActive(false);
			contentHintEnergy.SetActive(false);
			switch (currentHint)
			{
			case Enums.HintType.Attack:
				textHint.text = I2.Loc.ScriptLocalization.Get("Tutorial.Hint.Strength.Header");
				contentHintAttack.SetActive(true);
				break;
			case Enums.HintType.Energy:
				textHint.text = I2.Loc.ScriptLocalization.Get("Tutorial.Hint.Energy.Header");
				contentHintEnergy.SetActive(true);
				break;
			}
			if (animator != null)
			{
				animator.SetTrigger("StartShow");
			}
		}
	}
}
