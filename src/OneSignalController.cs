/*
 * Connects the game to the OneSignal push service. On Start it sets up the SDK with the automatic
 * permission prompt off and routes opened notifications to HandleNotificationOpened. That handler
 * turns the notification payload into skill, globe, gold or ruby rewards and a request to open a
 * screen. A notification can arrive before the save game is loaded, so the requested screen waits
 * in screenToOpen until HandleOnSaveGameLoaded sets isAppStartFinished and opens it. While the
 * component is enabled, currency increases send OneSignal tags that put the player into coarse
 * amount bands.
 */
using System.Collections;
using System.Collections.Generic;
using TinyArmies.Networking;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using UnityEngine;
using Enums;

namespace TinyArmies
{

    public class OneSignalController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the most recently awakened instance is the one other code reaches.
        /// </summary>
        public static OneSignalController Instance;

        /// <summary>
        /// Stays false until the first save game load, and decides whether a notification's screen
        /// request is opened at once or deferred.
        /// </summary>
        private bool isAppStartFinished;
        /// <summary>
        /// Name of a GameScreen member waiting to be opened. OpenScreen clears it, so each request
        /// is shown at most once.
        /// </summary>
        private string screenToOpen;

        private string openedRewardedPushId;
        private bool isRewardedPushOpenedSendingToServer;

        public void RegisterForPushNotifications()
        {
            // Public so other code can trigger it. Within this class it runs from
            // HandleOnSaveGameLoaded, because auto prompting is switched off in StartInit.
            OneSignal.RegisterForPushNotifications();
        }

        void OnEnable()
        {
            SaveController.OnSaveGameLoaded += HandleOnSaveGameLoaded;
			CurrencyGold.OnPlayerGoldChanged += HandleOnPlayerGoldChanged;
			CurrencyGlobe.OnPlayerGlobesChanged += HandleOnPlayerGlobesChanged;
			CurrencyRuby.OnPlayerRubiesChanged += HandleOnPlayerRubiesChanged;
        }
			
		void OnDisable()
        {
            SaveController.OnSaveGameLoaded -= HandleOnSaveGameLoaded;
			CurrencyGold.OnPlayerGoldChanged -= HandleOnPlayerGoldChanged;
			CurrencyGlobe.OnPlayerGlobesChanged -= HandleOnPlayerGlobesChanged;
			CurrencyRuby.OnPlayerRubiesChanged -= HandleOnPlayerRubiesChanged;
        }

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            StartInit();
        }

        private void StartInit()
        {
            // The settings dictionary disables OneSignal's automatic permission prompt, and opened
            // notifications are handed to HandleNotificationOpened.
            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null)
                .Settings(new Dictionary<string, bool>() { { "kOSSettingsAutoPrompt", false } })
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();

            // Requests the ids once init is done; IdsAvailable only writes them to the debug log.
            CheckOnSignalIds();
        }

        private void CheckOnSignalIds()
        {
            OneSignal.IdsAvailable(IdsAvailable);
        }

        void IdsAvailable(string userID, string pushToken)
        {
            DebugController.Log("#OneSignal UserID:" + userID);
            DebugController.Log("#OneSignal PushToken:" + pushToken);
        }

        // Called when a notification is opened.
        private void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            // Notifications opened during the tutorial are dropped completely, rewards and screen
            // request included; nothing is queued for later.
            if (TutorialController.Instance.IsInTutorial)
                return;

            // Each link down to additionalData is checked, because rewards and the screen name are
            // read only from that dictionary.
            if (result == null || result.notification == null || result.notification.payload == null || result.notification.payload.additionalData == null)
                return;

            // One out variable is shared by all four gift keys. Each TryParse overwrites it, and a
            // value that fails to parse skips only that one gift.
            int rewardAmount = 0;

	        // The keys are tested independently, so one notification can grant several rewards.
	        // For example, GiftGold "100" with GiftRubies "5" gives both, while GiftGold "abc"
	        // gives nothing for gold.
	        if (result.notification.payload.additionalData.ContainsKey("GiftSkill"))
	        {
		        if (int.TryParse(result.notification.payload.additionalData["GiftSkill"].ToString(), out rewardAmount))
			        GiveSkillCard(rewardAmount);
	        }
	        if (result.notification.payload.additionalData.ContainsKey("GiftGlobes"))
	        {
		        if (int.TryParse(result.notification.payload.additionalData["GiftGlobes"].ToString(), out rewardAmount))
			        GiveGlobes(rewardAmount);
	        }
	        if (result.notification.payload.additionalData.ContainsKey("GiftGold"))
	        {
		        if (int.TryParse(result.notification.payload.additionalData["GiftGold"].ToString(), out rewardAmount))
			        GiveGold(rewardAmount);
	        }
	        if (result.notification.payload.additionalData.ContainsKey("GiftRubies"))
	        {
		        if (int.TryParse(result.notification.payload.additionalData["GiftRubies"].ToString(), out rewardAmount))
			        GiveRubies(rewardAmount);
	        }
	        if (result.notification.payload.additionalData.ContainsKey("OpenGameScreen"))
	        {
		        // The name is stored before the check, so a notification opened before the save
		        // game loads is still opened later. A second pending request overwrites the first.
		        screenToOpen = (string) result.notification.payload.additionalData["OpenGameScreen"];

		        if (isAppStartFinished)
			        OpenScreen(screenToOpen);
	        }

        }

        private void HandleOnSaveGameLoaded()
        {
            // Registers only when RemoteNotificationController already holds a push token and the
            // player has notifications switched on in options.
            if(RemoteNotificationController.Instance != null && !string.IsNullOrEmpty(RemoteNotificationController.Instance.PushToken) &&
                OptionController.Instance.IsNotificationActivate)
            {
                RegisterForPushNotifications();
            }

            // Set before the pending screen is opened, so any notification arriving after this
            // point opens its screen immediately.
            isAppStartFinished = true;
            if (!string.IsNullOrEmpty(screenToOpen))
                OpenScreen(screenToOpen);
        }

        IEnumerator RewardedPushOpenedServerCallback(string pushId)
        {
            isRewardedPushOpenedSendingToServer = true;

            WaitForSeconds wait = new WaitForSeconds(1f);
            while (!isAppStartFinished)
            {
                yield return wait;
            }
        }

        void OpenScreen(string screenName)
        {
            screenToOpen = null; // opened once; a later save game load does not reopen it
            // Finds the GameScreen member whose name equals the payload text. A name with no
            // matching member opens nothing, and "Potions" opens the Upgrades screen on its
            // Potions page.
            foreach (GameScreen gs in System.Enum.GetValues(typeof(GameScreen)))
            {
                if (gs.ToString() == screenName)
                {

                    switch (gs)
                    {
                        // These four are pages inside the Upgrades screen rather than screens of
                        // their own.
                        case GameScreen.Potions:
                            MainUIController.Instance.OpenScreen(GameScreen.Upgrades, GameScreen.Potions);
                            break;
                        case GameScreen.Hero:
                            MainUIController.Instance.OpenScreen(GameScreen.Upgrades, GameScreen.Hero);
                            break;
                        case GameScreen.SkillCardMenu:
                            MainUIController.Instance.OpenScreen(GameScreen.Upgrades, GameScreen.SkillCardMenu);
                            break;
                        case GameScreen.TreasureChamber:
                            MainUIController.Instance.OpenScreen(GameScreen.Upgrades, GameScreen.TreasureChamber);
                            break;
                        case GameScreen.Shop:
                            // The shop is always opened on its Currency tab.
                            MainUIController.Instance.OpenScreen(GameScreen.Shop, Enums.IabShopType.Currency);
                            break;
                        case GameScreen.Battle:
                            // Battle runs the battle start check instead of opening a screen.
                            MainUIController.Instance.CheckAndStartBattle();
                            break;
                        case GameScreen.LeagueJoin:
                            MainUIController.Instance.OpenLeague();
                            break;
                        default:
                            MainUIController.Instance.OpenScreen(gs);
                            break;
                    }

                    // Stops scanning once the matching member has been handled.
                    break;
                }
            }
        }

        void GiveSkillCard(int rewardValue)
        {
            // Each Give method passes the parsed amount unchanged to the daily reward system,
            // tagged with its own reward type.
            DailyRewardController.GiveUserReward(RewardType.Skill, rewardValue);
        }

        void GiveGlobes(int rewardValue)
        {
            DailyRewardController.GiveUserReward(RewardType.Globes, rewardValue);
        }

        void GiveGold(int rewardValue)
        {
            DailyRewardController.GiveUserReward(RewardType.Gold, rewardValue);
        }

        void GiveRubies(int rewardValue)
        {
            DailyRewardController.GiveUserReward(RewardType.Rubies, rewardValue);
        }




		void HandleOnPlayerGoldChanged (int amount, bool increase)
		{
			// Only rises are tagged, so spending leaves the last sent band in place.
			if (!increase)
				return;
            // With amounts below one filtered out, the else branch sees only values of 2000 and
            // up. For example, 1500 fails the first test and is tagged "1000-1999".
            if (amount < 1)
                return;

			// send ranges
			if (amount >= 1 && amount < 1000) {
				OneSignal.SendTag ("GoldReached", "1-999");
			} else if (amount >= 1000 && amount < 2000) {
				OneSignal.SendTag ("GoldReached", "1000-1999");
			} else {
				OneSignal.SendTag ("GoldReached", "2000+");
			}
		}

		void HandleOnPlayerGlobesChanged (int amount, bool increase)
		{
			if (!increase)
				return;
            // Same scheme as gold with bands 1-4, 5-9 and 10+; an amount of 7 is tagged "5-9".
            if (amount < 1)
                return;

			// send ranges
			if (amount >= 1 && amount < 5) {
				OneSignal.SendTag ("GlobesReached", "1-4");
			} else if (amount >= 5 && amount < 10) {
				OneSignal.SendTag ("GlobesReached", "5-9");
			} else {
				OneSignal.SendTag ("GlobesReached", "10+");
			}
		}

		void HandleOnPlayerRubiesChanged (int amount, bool increase)
		{
			if (!increase)
				return;
            // Bands are 1-9, 10-49 and 50+. An amount of 10 already falls into "10-49", and 50
            // into "50+".
            if (amount < 1)
                return;

			// send ranges
			if (amount >= 1 && amount < 10) {
				OneSignal.SendTag ("RubiesReached", "1-9");
			} else if (amount >= 10 && amount < 50) {
				OneSignal.SendTag ("RubiesReached", "10-49");
			} else {
				OneSignal.SendTag ("RubiesReached", "50+");
			}
		}
    }
}
