using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// Shares a message with its link through the device's share sheet, into WhatsApp, Messenger or any app.
	/// </summary>
	public class ShareController : MonoBehaviour
	{
		public const string WhatsAppPackage = "com.whatsapp";
		public const string MessengerPackage = "com.facebook.orca";

		public static ShareController Instance;

		public void WhatsAppShare(string caption, string message, string url)
		{
			AndroidSocialGate.StartShareIntent(caption, message + " " + url, WhatsAppPackage);
		}

		public void FacebookShare(string caption, string message, string url)
		{
			AndroidSocialGate.StartShareIntent(caption, message + " " + url, MessengerPackage);
		}

		public void NativeShare(string caption, string message, string url)
		{
			AndroidSocialGate.StartShareIntent(caption, message + " " + url, "");
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
