/*
 * Store panel for the special offer, kept in step with SpecialOfferController through its update
 * event and the tick event. SetSpecialOfferState alone shows or hides the container, the
 * not-available text and the hero entry, and only the None and Hero types have a layout. Ticks
 * update the remaining time only while a store or shop screen is current. The state falls back to
 * None when the offer ends, runs out of time or has no hero ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TinyArmies.UI
{
	public class UIStoreBonusOffer : MonoBehaviour
	{
		[SerializeField]
		private GameObject 	specialOfferContainerGo 	= null;

		[SerializeField]
		private Text		textOfferNotAvailable		= null;

		[SerializeField]
		private Text		textRemainingTime			= null;

		[SerializeField]
		private UIStoreEntry storeEntry					= null;

		[SerializeField]
		private UIStoreEntry heroStoreEntry				= null;

		private	SpecialOfferType	currentOfferType;
		private	TimeSpan			offerTimeLeft;

		public UIStoreBonusOffer()
		{}

		private	void OnEnable()
		{
			TimeController.OnTickAction			+= HandleOnTickAction;
			SpecialOfferController.OnSpecialOfferUpdated += HandleOnSpecialOfferUpdated;

			// The state is read from the controller on each enable, since no events arrive while
			// the panel is disabled.
			if (SpecialOfferController.IsSpecialOfferActive)
				SetSpecialOfferState(SpecialOfferController.ActiveSpecialOffer.Type);
			else
				SetSpecialOfferState(SpecialOfferType.None);
		}

		private	void OnDisable()
		{
			TimeController.OnTickAction 		-= HandleOnTickAction;
			SpecialOfferController.OnSpecialOfferUpdated -= HandleOnSpecialOfferUpdated;
		}

		private	void SetSpecialOfferState(SpecialOfferType offerType)
		{
			currentOfferType 				= offerType;
			specialOfferContainerGo.SetActive(offerType != SpecialOfferType.None);
			textOfferNotAvailable.gameObject.SetActive(offerType == SpecialOfferType.None);

			if (currentOfferType == SpecialOfferType.None)
			{
				storeEntry.gameObject.SetActive(false);
				heroStoreEntry.gameObject.SetActive(false);
				textRemainingTime.gameObject.SetActive(false);
			}
		    else if (currentOfferType == SpecialOfferType.Hero)
			{
				int heroId = SpecialOfferController.ActiveSpecialOffer.GetHeroId();
				// A hero ID of -1 leads to an error log; the method then calls itself with None
				// and returns.
				if (heroId == -1)
				{	
					DebugController.LogError("Unable to create SpecialOffer-Info of type '" + SpecialOfferController.ActiveSpecialOffer.Type + "' in Store, no HeroId was found!");
					SetSpecialOfferState(SpecialOfferType.None);
					return;
				}

				heroStoreEntry.gameObject.SetActive(true);
				textRemainingTime.gameObject.SetActive(true);
				heroStoreEntry.InitProduct(SpecialOfferController.ActiveSpecialOffer);
				// Fills the timer at once, though nothing is written unless a store or shop screen
				// is current.
				HandleOnTickAction();
			}
			else
			    DebugController.LogWarning("Store-SpecialOffer visualization for OfferType '" + currentOfferType + "' not implemented!");
		}

		private	void HandleOnSpecialOfferUpdated(bool isActive, string productId)
		{
			// Both arguments are ignored, and the state is read again from the controller.
			SetSpecialOfferState(!SpecialOfferController.IsSpecialOfferActive ? SpecialOfferType.None : SpecialOfferController.ActiveSpecialOffer.Type);
		}

		private	void HandleOnTickAction()
		{
			// This check runs before the screen filter, so an ended offer is cleared even while no
			// store screen is shown.
			if (!SpecialOfferController.IsSpecialOfferActive && currentOfferType != SpecialOfferType.None)
			{	
				SetSpecialOfferState(SpecialOfferType.None);
				return;
			}

			if(MainUIController.Instance.CurrentGameScreen != GameScreen.StoreCurrency 
			   && MainUIController.Instance.CurrentGameScreen != GameScreen.StoreHeroes 
			   && MainUIController.Instance.CurrentGameScreen != GameScreen.Shop)
				return;

			if (currentOfferType == SpecialOfferType.None)
				return;

			offerTimeLeft = SpecialOfferController.ActiveSpecialOffer.TimeLeft;	
			// Example: with 90 seconds left, the clock string is written; with 0 or fewer seconds
			// left, the panel switches to None.
			if (offerTimeLeft.TotalSeconds > 0)
				textRemainingTime.text = Helpers.GetFullClockTimerFormSpawn(offerTimeLeft);

			else
				SetSpecialOfferState(SpecialOfferType.None);
		}
	}
}
