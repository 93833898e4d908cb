using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The root of a UI scene: it holds the scene's screen as its first child, which GUIController
	/// takes under its overlay.
	/// </summary>
	public class SceneChildActivator : MonoBehaviour
	{
		public GameObject GetChildObject()
		{
			return transform.GetChild(0).gameObject;
		}
	}
}
