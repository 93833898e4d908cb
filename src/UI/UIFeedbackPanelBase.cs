using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// Base of the feedback dialogs. Closing goes through UIFeedbackController, so the current
	/// feedback screen is cleared and its closed event fires.
	/// </summary>
	public class UIFeedbackPanelBase : MonoBehaviour
	{
		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		public virtual void ActionClose()
		{
			UIFeedbackController.Instance.CloseFeedbackScreen(gameObject);
		}
	}
}
