/*
 * Switches the main menu's shop teaser between a free gold entry and a timed hero special offer.
 * OnEnable subscribes to screen changes, special offer updates and the clock tick, and syncs at
 * once with the current screen. Each source funnels into SetSpecialOfferState, which shows the
 * matching entry. The tick handler then refreshes the countdown, or drops back to the gold entry
 * once the offer has ended or its time has run out. Both buy buttons just open the currency shop.
 */
using System;
using I2.Loc;
using TinyArmies.Inapp_Billing;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UIMainMenuShop : MonoBehaviour
    {
        [SerializeField]
        private UIStoreEntry goldOfferStoreEntry = null;
        [SerializeField]
        private Button storeEntryBuyButton = null;
        [SerializeField]
        private Button heroStoreEntryBuyButton = null;
        [SerializeField]
        private GameObject specialOfferHeroContainerGo = null;
        [SerializeField]
        private Text specialOfferTimerText = null;
        [SerializeField]
        private UIStoreEntry storeEntryHeroSale = null;

        private SpecialOfferType currentOfferType;

        private TimeSpan offerTimeLeft;

        private void Awake()
        {
            if (storeEntryBuyButton == null)
            {
                // When not assigned in the inspector, the first Button under the entry is used,
                // inactive ones included.
                storeEntryBuyButton = goldOfferStoreEntry.GetComponentInChildren<Button>(true);
            }
            if (heroStoreEntryBuyButton == null)
            {
                heroStoreEntryBuyButton = storeEntryHeroSale.GetComponentInChildren<Button>(true);
            }
        }

        private void OnEnable()
        {
            TimeController.OnTickAction += HandleOnTickAction;
            MainUIController.OnGameScreenChanged += HandleOnGameScreenChanged;
            SpecialOfferController.OnSpecialOfferUpdated += HandleOnSpecialOfferUpdated;

            if (MainUIController.Instance != null)
            {
                // Syncs immediately, since a screen change that happened while disabled was not
                // received.
                this.HandleOnGameScreenChanged(MainUIController.Instance.CurrentGameScreen);
            }

            if (storeEntryBuyButton != null)
            {
                // Listeners, like the events above, are added on enable and removed on disable, so
                // no duplicate clicks.
                storeEntryBuyButton.onClick.AddListener(GoToShop);
            }
            if (heroStoreEntryBuyButton != null)
            {
                heroStoreEntryBuyButton.onClick.AddListener(GoToShop);
            }
        }

        private void OnDisable()
        {
            TimeController.OnTickAction -= HandleOnTickAction;
            MainUIController.OnGameScreenChanged -= HandleOnGameScreenChanged;
            SpecialOfferController.OnSpecialOfferUpdated -= HandleOnSpecialOfferUpdated;

            if (storeEntryBuyButton != null)
            {
                storeEntryBuyButton.onClick.RemoveListener(GoToShop);
            }
            if (heroStoreEntryBuyButton != null)
            {
                heroStoreEntryBuyButton.onClick.RemoveListener(GoToShop);
            }
        }

        private void OnDestroy()
        {
            // Repeats the OnDisable unsubscriptions; removing a handler that is no longer attached
            // does nothing.
            TimeController.OnTickAction -= HandleOnTickAction;
            MainUIController.OnGameScreenChanged -= HandleOnGameScreenChanged;
            SpecialOfferController.OnSpecialOfferUpdated -= HandleOnSpecialOfferUpdated;
        }

        private void HandleOnGameScreenChanged(GameScreen gameScreen)
        {
            if (gameScreen != GameScreen.MainScreen)
            {
                return;
            }

            // Here any active offer is shown as Hero, while the update handler below passes the
            // offer's real type.
            this.SetSpecialOfferState(SpecialOfferController.IsSpecialOfferActive ? SpecialOfferType.Hero : SpecialOfferType.None);
        }

        private void HandleOnSpecialOfferUpdated(bool isActive, string productId)
        {
            if (MainUIController.Instance.CurrentGameScreen == GameScreen.MainScreen)
            {
                this.SetSpecialOfferState(!SpecialOfferController.IsSpecialOfferActive ? SpecialOfferType.None : SpecialOfferController.ActiveSpecialOffer.Type);
            }
        }

        private void SetSpecialOfferState(SpecialOfferType offerType)
        {
            currentOfferType = offerType;

            if (this.currentOfferType == SpecialOfferType.None)
            {
                // The free gold entry appears only when the store knows this product; otherwise
                // the teaser stays empty.
                IABItem item = IABController.Instance.GetItemInfo("tinyarmy.gold.free");

                if (item != null)
                {
                    goldOfferStoreEntry.gameObject.SetActive(true);
                    this.goldOfferStoreEntry.InitProduct(item, null);
                }
                else
                {
                    goldOfferStoreEntry.gameObject.SetActive(false);
                }
            }

            this.specialOfferTimerText.gameObject.SetActive(offerType == SpecialOfferType.Hero);
            // Any offer, whatever its type, hides the gold entry, while the timer and hero
            // container appear only for Hero, so any other type leaves nothing visible.
            if (offerType != SpecialOfferType.None) goldOfferStoreEntry.gameObject.SetActive(false);

            this.specialOfferHeroContainerGo.SetActive(this.currentOfferType == SpecialOfferType.Hero);

            if (offerType == SpecialOfferType.None)
            {
                return;
            }

            if (this.currentOfferType == SpecialOfferType.Hero)
            {
                int heroId = SpecialOfferController.ActiveSpecialOffer.GetHeroId();
                if (heroId == -1)
                {
                    DebugController.LogError("Unable to create SpecialOffer-Info of type '" + SpecialOfferController.ActiveSpecialOffer.Type + "', no HeroId was found!");
                    // Falls back to the gold entry; the recursive call ends because None returns
                    // before reaching this branch.
                    this.SetSpecialOfferState(SpecialOfferType.None);
                    return;
                }

                IABItem iabItem = IABController.Instance.GetHeroIabItem(heroId);
                // Passes the hero's store item together with the offer price wrapped as a rubies
                // Reward.
                this.storeEntryHeroSale.InitProduct(iabItem, new Reward(RewardType.Rubies, SpecialOfferController.ActiveSpecialOffer.GetPrice()));

                // Runs one tick now so the countdown text is filled without waiting for the next
                // clock tick.
                this.HandleOnTickAction();
            }

            else
            {
                DebugController.LogWarning("MainMenu-ShopButton visualization for OfferType '" + this.currentOfferType + "' not implemented!");
                return;
            }
        }

        private void HandleOnTickAction()
        {
            // An offer that ended is cleared on any screen; the countdown itself only updates on
            // the main screen.
            if (!SpecialOfferController.IsSpecialOfferActive && this.currentOfferType != SpecialOfferType.None)
            {
                this.SetSpecialOfferState(SpecialOfferType.None);
                return;
            }

            if (MainUIController.Instance.CurrentGameScreen != GameScreen.MainScreen)
            {
                return;
            }

            if (this.currentOfferType == SpecialOfferType.None)
            {
                return;
            }

            this.offerTimeLeft = SpecialOfferController.ActiveSpecialOffer.TimeLeft;

            // Zero or negative time left counts as expired and switches back to the gold entry.
            if (this.offerTimeLeft.TotalSeconds > 0)
            {
                this.specialOfferTimerText.text = Helpers.GetFullClockTimerFormSpawn(this.offerTimeLeft);
            }
            else
            {
                this.SetSpecialOfferState(SpecialOfferType.None);
            }
        }

        private void GoToShop()
        {
            // Both buy buttons lead to the currency tab of the shop, whichever entry they belong
            // to.
            MainUIController.Instance.OpenScreen(GameScreen.Shop, Enums.IabShopType.Currency);
        }
    }
}
