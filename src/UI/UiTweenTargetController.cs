using TinyArmies.Mobile_Heroes;
using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// Knows where the menu's counters are, so reward icons can fly to them.
	/// </summary>
	public class UiTweenTargetController : MonoSingleton<UiTweenTargetController>
	{
		[SerializeField]
		private UiTweenTarget[] tweenTargets = new UiTweenTarget[0];

		/// <summary>The world position of the counter of that type; zero when the menu has none.</summary>
		public Vector3 GetTweenTargetPosition(UiTweenTarget.TweenTargetType type)
		{
			foreach (UiTweenTarget target in tweenTargets)
			{
				if (target.Type == type) return target.transform.position;
			}
			return Vector3.zero;
		}
	}
}
