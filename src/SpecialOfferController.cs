using TinyArmies.UI;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The running special offer (one at a time), kept in prefs: StartSpecialOffer begins it and opens its
	/// announcer, and it ends with an update once its time is up.
	/// </summary>
	public class SpecialOfferController : MonoBehaviour
	{
		public delegate void OnSpecialOfferUpdatedHandler(bool isActive, string productId);
		public static event OnSpecialOfferUpdatedHandler OnSpecialOfferUpdated;

		private static SpecialOfferController Instance;

		private SpecialOffer offer;

		public static bool IsSpecialOfferActive
		{
			get { return Instance != null && Instance.offer != null && Instance.offer.TimeLeft.TotalSeconds > 0; }
		}

		/// <summary>The running offer; null when there is none or its time is up.</summary>
		public static SpecialOffer ActiveSpecialOffer
		{
			get { return IsSpecialOfferActive ? Instance.offer : null; }
		}

		/// <summary>Starts an offer on the product now, in place of any running one.</summary>
		public void StartSpecialOffer(SpecialOfferType type, string productId)
		{
			offer = new SpecialOffer { Type = type, ProductId = productId, StartTime = TimeController.GetServerOrLocalUtcTime() };
			PlayerPrefs.SetInt("SpecialOffer.Type", (int)type);
			PlayerPrefs.SetString("SpecialOffer.ProductId", productId);
			PlayerPrefs.SetInt("SpecialOffer.Start", Helpers.UnixTimestampFromDateTime(offer.StartTime));
			if (OnSpecialOfferUpdated != null) OnSpecialOfferUpdated(true, productId);
			UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.SpecialOfferAnnouncer);
		}

		void Awake()
		{
			Instance = this;
			if (PlayerPrefs.HasKey("SpecialOffer.ProductId"))
				offer = new SpecialOffer { Type = (SpecialOfferType)PlayerPrefs.GetInt("SpecialOffer.Type"), ProductId = PlayerPrefs.GetString("SpecialOffer.ProductId"),
					StartTime = Helpers.TimeFromUnixTimestamp(PlayerPrefs.GetInt("SpecialOffer.Start")) };
		}

		void Update()
		{
			if (offer == null || IsSpecialOfferActive) return;
			string productId = offer.ProductId;
			offer = null;
			PlayerPrefs.DeleteKey("SpecialOffer.ProductId");
			if (OnSpecialOfferUpdated != null) OnSpecialOfferUpdated(false, productId);
		}
	}
}
