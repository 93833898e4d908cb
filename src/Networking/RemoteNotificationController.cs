using UnityEngine;

namespace TinyArmies.Networking
{
	/// <summary>
	/// Keeps the device's push token, which the push service answers once it is initialised.
	/// </summary>
	public class RemoteNotificationController : MonoBehaviour
	{
		public static RemoteNotificationController Instance;

		public string PushToken { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			OneSignal.IdsAvailable((userId, pushToken) => PushToken = pushToken);
		}
	}
}
