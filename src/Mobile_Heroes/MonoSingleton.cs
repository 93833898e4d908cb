using UnityEngine;

namespace TinyArmies.Mobile_Heroes
{
	/// <summary>
	/// A component of which the scene holds one: Instance is the last one woken.
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		public static T Instance { get; private set; }

		protected virtual void Awake()
		{
			Instance = (T)this;
		}
	}
}
