using UnityEngine;

namespace TinyArmies.SwarmLogic
{
	/// <summary>
	/// A hero's terror goat on the field: it tells when it comes (its object is switched on) and goes.
	/// </summary>
	public class TerrorGoat : MonoBehaviour
	{
		public delegate void OnTerrorGoatStateChangedHandler(TerrorGoat terrorGoat, bool isActive);
		public static event OnTerrorGoatStateChangedHandler OnTerrorGoatStateChanged;

		private void OnEnable()
		{
			if (OnTerrorGoatStateChanged != null) OnTerrorGoatStateChanged(this, true);
		}

		private void OnDisable()
		{
			if (OnTerrorGoatStateChanged != null) OnTerrorGoatStateChanged(this, false);
		}
	}
}
