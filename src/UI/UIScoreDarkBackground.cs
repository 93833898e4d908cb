using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The dark background behind the score and mission panels; its button calls ActionTap, which
	/// tells the connected panels to slide out.
	/// </summary>
	public class UIScoreDarkBackground : MonoBehaviour
	{
		public delegate void OnScoreDarkBackgroundTappedHandler();
		public static event OnScoreDarkBackgroundTappedHandler OnScoreDarkBackgroundTapped;

		public void ActionTap()
		{
			if (OnScoreDarkBackgroundTapped != null)
			{
				OnScoreDarkBackgroundTapped();
			}
		}
	}
}
