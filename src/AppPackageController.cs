using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// Which messenger apps the device has (the invite's share channel).
	/// </summary>
	public class AppPackageController : MonoBehaviour
	{
		public static AppPackageController Instance;

		public bool IsWhatsAppInstalled { get { return AndroidPackages.IsInstalled(ShareController.WhatsAppPackage); } }

		public bool IsFacebookMessengerInstalled { get { return AndroidPackages.IsInstalled(ShareController.MessengerPackage); } }

		private void Awake()
		{
			Instance = this;
		}
	}
}
