/*
 * Pop-up that announces the active special offer and is refilled each time it is enabled. OnEnable
 * subscribes to the tick event and makes the hero purchase button also close the panel. It then
 * closes at once if SpecialOfferController has no active offer, or else fills the text for the
 * offer type and the timer. Each tick rewrites the remaining time and closes the panel once the
 * offer is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.Hero;

namespace TinyArmies.UI
{
	public class UISpecialOfferAnouncer : UIFeedbackPanelBase
	{
		[SerializeField]
		private	Text		textTimer			= null;

		[SerializeField]
		private	Text		textDescription		= null;

		[SerializeField]
		private UIStoreEntry storeEntryHero		= null;

		[SerializeField]
		private Button	heroPurchaseButton		= null;

		public UISpecialOfferAnouncer() {}

		public void Init(SpecialOffer specialOffer)
		{
			switch(specialOffer.Type)
			{
				case SpecialOfferType.Hero:
				{	
					InitAsHeroSpecialOffer(specialOffer);
					break;
				}
				default:
				{
					DebugController.LogWarning("Init of SpecialOffer-Type " + specialOffer.Type + " not implemented!");
					break;
				}
			}
		}

		private void InitAsHeroSpecialOffer(SpecialOffer specialOffer)
		{
			string heroName = Helpers.GetLocalizedHeroNameFormHeroId(specialOffer.GetHeroId());
			string localizedDescription = Helpers.GetLocalizedString("Panel.SpecialOffer.Hero.Description");
			// The localized text holds a [Hero] marker, which is replaced by the hero's localized
			// name.
			localizedDescription = localizedDescription.Replace("[Hero]", heroName);

			textDescription.text = localizedDescription;
			storeEntryHero.InitProduct(specialOffer);
		}

		/// <summary>
		/// A public parameterless wrapper over the base close, so it can be added to and removed
		/// from onClick and called on each close path.
		/// </summary>
		public void ActionClose() { base.ActionClose(); }

		private	void OnEnable()
		{
			base.OnEnable();

			TimeController.OnTickAction	+= HandleOnTickAction;

			// With no button set in the Inspector, the first Button found under the hero store
			// entry is used.
			if (heroPurchaseButton == null)
				heroPurchaseButton = storeEntryHero.gameObject.GetComponentInChildren<Button>();
			
			if (heroPurchaseButton != null)
				heroPurchaseButton.onClick.AddListener(ActionClose);

			// This check comes after subscribing, so the removals in OnDisable always have a
			// matching registration.
			if (SpecialOfferController.ActiveSpecialOffer == null)
			{
				DebugController.LogWarning("SpecialOffer Announcer was opened, ActiveSpecialOffer is null -> Close!");
				ActionClose();
				return;
			}
			Init(SpecialOfferController.ActiveSpecialOffer);
			// Runs one tick right away so the timer text is filled without waiting for the first
			// tick event.
			HandleOnTickAction();
		}

		private	void OnDisable()
		{
			base.OnDisable();

			TimeController.OnTickAction -= HandleOnTickAction;

			if (heroPurchaseButton != null)
				heroPurchaseButton.onClick.RemoveListener(ActionClose);
		}

		private void HandleOnTickAction()
		{
			if (SpecialOfferController.ActiveSpecialOffer != null)
				textTimer.text = Helpers.GetTimeStringFromTimeSpan(SpecialOfferController.ActiveSpecialOffer.TimeLeft);
			else
				ActionClose();
		}
	}
}
