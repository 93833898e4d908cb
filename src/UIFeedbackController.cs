/*
 * Shows and hides modal feedback panels, each a serialized GameObject, by switching its active
 * state. A caller passes a FeedbackScreen value and up to two parameters to OpenFeedbackScreen. It
 * records that value as the current screen, hands off to a private opener that activates one panel
 * and passes the parameter to that panel's component, then raises the opened event. An opener that
 * gets an unusable parameter resets the current screen to None and shows nothing, but the opened
 * event still fires. CloseFeedbackScreen and CloseAllFeedbackScreens reset the current screen and
 * raise the closed event, and Awake publishes this component through the static Instance.
 */
using UnityEngine;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using TinyArmies.UI.Feedback;
using TinyArmies.ActiveSkills;
using TinyArmies.Inapp_Billing;

namespace TinyArmies
{
	public class UIFeedbackController : MonoBehaviour
	{
		public static readonly int ChangeLogVersion = 2000;

		/// <summary>
		/// Assigned in Awake without checking for an existing value, so whichever controller wakes
		/// last holds it.
		/// </summary>
		public static UIFeedbackController Instance;

		public delegate void OnFeedbackScreenChangedHandler(FeedbackScreen feedbackScreen);
		public delegate void OnFeedbackScreenOpenedHandler();
		public delegate void OnFeedbackScreenClosedHandler();

		/// <summary>
		/// Static delegates behind the public events. The add and remove accessors only combine
		/// into them, and this class raises them after a null check. Because they are static,
		/// subscribers need no controller instance.
		/// </summary>
		private static OnFeedbackScreenChangedHandler OnFeedbackScreenChangedInternal;
		private static OnFeedbackScreenOpenedHandler OnFeedbackScreenOpenedInternal;
		private static OnFeedbackScreenClosedHandler OnFeedbackScreenClosedInternal;

		/// <summary>
		/// Fires when current feedback screen is changed.
		/// </summary>
		public static event OnFeedbackScreenChangedHandler OnFeedbackScreenChanged
		{
			add { OnFeedbackScreenChangedInternal += value; }
			remove { OnFeedbackScreenChangedInternal -= value; }
		}

		/// <summary>
		/// Fires when any feedback screen is opened.
		/// </summary>
		public static event OnFeedbackScreenOpenedHandler OnFeedbackScreenOpened
		{
			add { OnFeedbackScreenOpenedInternal += value; }
			remove { OnFeedbackScreenOpenedInternal -= value; }
		}

		/// <summary>
		/// Fires when any feedback screen is closed.
		/// </summary>
		public static event OnFeedbackScreenClosedHandler OnFeedbackScreenClosed
		{
			add { OnFeedbackScreenClosedInternal += value; }
			remove { OnFeedbackScreenClosedInternal -= value; }
		}

		[SerializeField]
		private GameObject ExitScreen;
		[SerializeField]
		private GameObject PlayerName;
		[SerializeField]
		private GameObject facebookLogin;
		[SerializeField]
		private GameObject IABPackageInfo;
		[SerializeField]
		private GameObject NotEnoughCurrency;
		[SerializeField]
		private GameObject NotInternetConnection;
		[SerializeField]
		private GameObject NotFullyEquiped;
		[SerializeField]
		private GameObject gambleOrUseSkillCard;
		[SerializeField]
		private GameObject ShopBought;
		[SerializeField]
		private GameObject ShopError;
		[SerializeField]
		private GameObject ShopRestore;
		[SerializeField]
		private GameObject OverrideSave;
		[SerializeField]
		private GameObject ForceUpdate;
		[SerializeField]
		private GameObject RegionLock;
		[SerializeField]
		private GameObject ScoreReward;
		[SerializeField]
		private GameObject ExchangeGlobes;
		[SerializeField]
		private GameObject ChooseCardMode;
		[SerializeField]
		private GameObject VideoChestResult;
		[SerializeField]
		private GameObject ExitLiveGame;
		[SerializeField]
		private GameObject SpecialOfferAnouncer;
		[SerializeField]
		private GameObject QuickEquipSkillCard;
		[SerializeField]
		private GameObject ConnectionLost;
		[SerializeField]
		private GameObject leagueApplicationVerification;
		[SerializeField]
		private GameObject leagueInviteProcessing;
		[SerializeField]
		private GameObject leagueJoinFailure;

		[SerializeField]
		private GameObject leagueJoinTeam;
		[SerializeField]
		private GameObject leagueIntroductionWelcomeModule;
		[SerializeField]
		private GameObject leagueResultsKnownWelcomeModule;

		[SerializeField]
		private GameObject allowNotifications;
		[SerializeField]
		private GameObject askForSkillRepair;

		[SerializeField]
		private GameObject enterCompetition;



		private FeedbackScreen currentFeedbackScreen;

		public FeedbackScreen CurrentFeedbackScreen
		{
			get { return this.currentFeedbackScreen; }
			// A value other than None is saved as previous before it is overwritten, so
			// PreviousActiveFeedbackScreen is the last real screen, not just the last value.
			// Example: open ShopError, close it (previous becomes ShopError), open ExitGame
			// (previous stays ShopError because current was None), open PlayerName (previous
			// becomes ExitGame). The changed event fires on every assignment, including None and
			// repeats of the same value.
			private set
			{
				if (currentFeedbackScreen != FeedbackScreen.None)
				{
					PreviousActiveFeedbackScreen = currentFeedbackScreen;
				}
				this.currentFeedbackScreen = value;

				if (OnFeedbackScreenChangedInternal != null)
				{
					OnFeedbackScreenChangedInternal(currentFeedbackScreen);
				}
			}
		}

		private FeedbackScreen previousActiveFeedbackScreen;

		public FeedbackScreen PreviousActiveFeedbackScreen
		{
			get { return previousActiveFeedbackScreen; }
			private set { previousActiveFeedbackScreen = value; }
		}

		
		
		/// <summary>
		/// Determines whether this instance is any feedback screen open.
		/// </summary>
		/// <returns><c>true</c> if this instance is any feedback screen open; otherwise, <c>false</c>.</returns>
		public bool IsAnyFeedbackScreenOpen()
		{
			// Looks only at direct children of this transform and uses activeInHierarchy, so
			// nothing counts while the controller itself is inactive. The result is independent of
			// CurrentFeedbackScreen, and any active child counts, whether or not it is one of the
			// serialized panels.
			for (int i = 0; i < this.transform.childCount; i++)
			{
				Transform child = this.transform.GetChild(i);
				if(child != null && child.gameObject.activeInHierarchy)
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Determines whether this instance is any iap feedback screen open.
		/// </summary>
		/// <returns><c>true</c> if this instance is any iap feedback screen open; otherwise, <c>false</c>.</returns>
		public bool IsIabFeedbackActive()
		{
			// Checks only the ShopBought panel, using activeSelf, so it can return true even when
			// a parent is inactive.
			return ShopBought.activeSelf;
		}

		/// <summary>
		/// The parameter a screen needs: Reward for NotEnoughCurrency and ExchangeGlobes;
		/// DailyOffer or IABItem for IABPackageInfo; IABItem for ShopBought; GameScreen for
		/// NotFullyEquiped; ActiveSkillData for GambleOrUseSkillCard; ChestOffer for
		/// VideoChestResult; ActiveSkillType for QuickEquipSkillCard. AskForSkillRepair needs
		/// ActiveSkillData plus a bool in param2, and the other screens ignore both. Panels that
		/// are already open stay active when another opens.
		/// </summary>
		public void OpenFeedbackScreen(FeedbackScreen feedbackScreen, 
			object param = null, object param2 = null)
		{
			// Set before dispatch, so changed-event listeners see the new value before the panel
			// is active. An opener that rejects its parameter sets None again, which raises a
			// second change event.
			CurrentFeedbackScreen = feedbackScreen;

			switch (feedbackScreen)
			{
				case FeedbackScreen.PlayerName:
					OpenPlayerNameScreen();
					break;
				case FeedbackScreen.IABPackageInfo:
					OpenIABPackageInfoScreen(param);
					break;
				case FeedbackScreen.ExitGame:
					OpenExitScreen();
					break;
				case FeedbackScreen.NotEnoughCurrency:
					OpenNotEnoughCurrencyScreen(param);
					break;
				case FeedbackScreen.NoInternetConnection:
					OpenNoInternetConnectionScreen();
					break;
				case FeedbackScreen.NotFullyEquiped:
					OpenNotFullyEquipdScreen(param);
					break;
				case FeedbackScreen.GambleOrUseSkillCard:
					OpenGambleOrUseSkillCard(param);
					break;
				case FeedbackScreen.FacebookConnect:
					OpenFacebookConnectScreen();
					break;
				case FeedbackScreen.FacebookInvite:
					OpenFacebookInviteScreen();
					break;
				case FeedbackScreen.ShopBought:
					OpenShopBoughtScreen(param);
					break;
				case FeedbackScreen.ShopError:
					OpenShopErrorScreen();
					break;
				case FeedbackScreen.ShopRestore:
					OpenShopRestoreScreen();
					break;
				case FeedbackScreen.OverrideWithCloudSave:
					OpenOverrideWithCloudSaveScreen();
					break;
				case FeedbackScreen.QuickEquipSkillCard:
					OpenQuickEquipSkillCard(param);
					break;
				case FeedbackScreen.LeagueIntroductionWM:
					OpenLeagueIntroductionWelcomeModule ();
					break;
				case FeedbackScreen.LeagueResultsKnownWM:
					OpenLeagueResultsKnownWelcomeModule ();
					break;
				case FeedbackScreen.ForceUpdate:
					OpenForceUpdate();
					break;
				case FeedbackScreen.ScoreReward:
					OpenScoreReward();
					break;
				case FeedbackScreen.ExchangeGlobes:
					OpenExchangeGlobes(param);
					break;
				case FeedbackScreen.ChooseCardMode:
					OpenChooseCardMode();
					break;
				case FeedbackScreen.ExitLiveGame:
					OpenExitLiveGame();
					break;
				case FeedbackScreen.VideoChestResult:
					// The explicit cast throws InvalidCastException for any other non-null type,
					// while null reaches the opener's own null check.
					OpenVideoChestResult((ChestOffer) param);
					break;
				case FeedbackScreen.SpecialOfferAnnouncer:
					OpenSpecialOfferAnnouncer();
					break;

				case FeedbackScreen.ConnectionLost:
					OpenConnectionLost ();
					break;
				case FeedbackScreen.LeagueApplicationVerification:
					OpenLeagueApplicationVerification ();
					break;
				case FeedbackScreen.LeagueJoinFailure:
					OpenLeagueJoinFailure ();
					break;

			case FeedbackScreen.LeagueJoinTeam:
				OpenLeagueJoinTeam ();
				break;

			case FeedbackScreen.LeagueInviteProcessing:
				OpenLeagueInviteProcessing ();
				break;

			case FeedbackScreen.AllowNotifications:
				OpenAllowNotifications ();
				break;

			case FeedbackScreen.FacebookLogin:
				OpenFacebookLoginScreen ();
				break;

			case FeedbackScreen.AskForSkillRepair:
				OpenAskForSkillRepair(param, param2);
				break;
			
			case FeedbackScreen.EnterCompetition:
				OpenEnterCompetition ();
				break;

				// An unhandled value logs a warning and returns before the opened event.
				// CurrentFeedbackScreen has already been set to that value and the changed event
				// has already fired.
				default:
					DebugController.LogWarning(feedbackScreen + " not implemented!");
					return;
			}

			// Reached by every handled case, including FacebookConnect, FacebookInvite and openers
			// that rejected their parameter and reset the screen to None.
			if (OnFeedbackScreenOpenedInternal != null)
			{
				OnFeedbackScreenOpenedInternal();
			}
		}

		public void CloseExitLiveGameFeedbackScreen()
		{
			// Hides only this panel. It leaves CurrentFeedbackScreen unchanged and raises no
			// closed event.
			if (this.ExitLiveGame != null)
			{
				this.ExitLiveGame.SetActive(false);
			}
		}

		public void CloseFeedbackScreen(GameObject screen)
		{
			// Resets the current screen whichever panel is passed in. A null screen throws after
			// the reset and before the closed event.
			CurrentFeedbackScreen = FeedbackScreen.None;
			screen.SetActive(false);

			if (OnFeedbackScreenClosedInternal != null)
			{
				OnFeedbackScreenClosedInternal();
			}
		}

		public void CloseAllFeedbackScreens()
		{
			// Deactivates every serialized panel, including RegionLock, which is opened outside
			// the dispatch. An unassigned reference throws partway through and skips the closed
			// event, and a new panel field needs its own line here to be closed.
			CurrentFeedbackScreen = FeedbackScreen.None;
			IABPackageInfo.SetActive(false);
			PlayerName.SetActive(false);
			ExitScreen.SetActive(false);
			NotEnoughCurrency.SetActive(false);
			NotInternetConnection.SetActive(false);
			NotFullyEquiped.SetActive(false);
			ShopBought.SetActive(false);
			ShopError.SetActive(false);
			ShopRestore.SetActive(false);
			OverrideSave.SetActive(false);
			gambleOrUseSkillCard.SetActive(false);
			ForceUpdate.SetActive(false);
			RegionLock.SetActive(false);
			ScoreReward.SetActive(false);
			ExchangeGlobes.SetActive(false);
			ChooseCardMode.SetActive(false);
			VideoChestResult.SetActive(false);
			ExitLiveGame.SetActive(false);
			SpecialOfferAnouncer.SetActive(false);
			QuickEquipSkillCard.SetActive(false);
			ConnectionLost.SetActive(false);
			leagueApplicationVerification.SetActive (false);

			leagueJoinFailure.SetActive (false);
			leagueJoinTeam.SetActive (false);
			leagueInviteProcessing.SetActive (false);
			allowNotifications.SetActive (false);
			facebookLogin.SetActive (false);

			leagueIntroductionWelcomeModule.SetActive(false);
			leagueResultsKnownWelcomeModule.SetActive(false);
			askForSkillRepair.SetActive(false);
			enterCompetition.SetActive(false);

			if (OnFeedbackScreenClosedInternal != null)
			{
				OnFeedbackScreenClosedInternal();
			}
		}

		public bool CheckForOpenChangeLogScreen()
		{
			// Returns false and opens nothing.
			return false;
		}

		public bool CheckForOpenForceUpdate()
		{
			// A missing Balancing instance counts as no forced update. When an update is forced,
			// the screen opens through the normal path, so the changed and opened events both
			// fire.
			if (Balancing.Instance != null && Balancing.Instance.ForceUpdate)
			{
				OpenFeedbackScreen(FeedbackScreen.ForceUpdate);
				return true;
			}

			return false;
		}

		public void OpenRegionLock()
		{
			// Bypasses OpenFeedbackScreen, so CurrentFeedbackScreen stays as it was and no event
			// fires.
			RegionLock.SetActive(true);
		}

		private void OpenExchangeGlobes(object param)
		{
			ExchangeGlobes.SetActive(true);
			// The panel is activated before the cast. A null or non-Reward parameter then throws
			// and leaves the panel visible with nothing initialized, and only RewardValue reaches
			// Init.
			ExchangeGlobes.GetComponent<UIExchangeToMana>().Init(((Reward)param).RewardValue);
		}

		private void OpenVideoChestResult(ChestOffer chestOffer)
		{
			// Resets the current screen to None, but the opened event still fires when control
			// returns to OpenFeedbackScreen.
			if(chestOffer == null)
			{
				Debug.LogError("Unable to open VideoChestResult, because given chestOffer is null!");
				CurrentFeedbackScreen = FeedbackScreen.None;
				return;
			}

			VideoChestResult.SetActive(true);
			VideoChestResult.GetComponent<UIVideoRewardResult>().Init(chestOffer);
		}

		private void OpenScoreReward()
		{
			ScoreReward.SetActive(true);
		}

		private void OpenChooseCardMode()
		{
			ChooseCardMode.SetActive(true);
		}

		private void OpenExitLiveGame()
		{
			ExitLiveGame.SetActive(true);
		}

		private void OpenSpecialOfferAnnouncer()
		{
			SpecialOfferAnouncer.SetActive(false); // an open announcer shows the offer started since
			SpecialOfferAnouncer.SetActive(true);
		}

		void Awake()
		{
			Instance = this;
		}

		private void OpenExitScreen()
		{
			ExitScreen.SetActive(true);
		}

		private void OpenNotEnoughCurrencyScreen(object param)
		{
			// The is test is false for null too, so a missing parameter resets the screen the same
			// way a wrong type does.
			if (!(param is Reward))
			{
				CurrentFeedbackScreen = FeedbackScreen.None;
				return;
			}

			NotEnoughCurrency.SetActive(true);
			var notEnoughCurrency = NotEnoughCurrency.GetComponent<UINotEnoughCurrency>();
			notEnoughCurrency.InitScreen((Reward)param);
		}

		private void OpenNoInternetConnectionScreen()
		{
			NotInternetConnection.SetActive(true);
		}

		private void OpenPlayerNameScreen()
		{
			PlayerName.SetActive(true);
		}

		private void OpenFacebookLoginScreen()
		{
			facebookLogin.SetActive (true);
		}

		private void OpenEnterCompetition()
		{
			enterCompetition.SetActive (true);
		}
		private void OpenIABPackageInfoScreen(object param)
		{
			// DailyOffer is tested first and gets the promo initializer, while IABItem gets the
			// plain package initializer. Anything else, including null, resets the current screen
			// without activating the panel.
			var dailyOffer = param as DailyOffer;
			if (dailyOffer != null)
			{
				IABPackageInfo.SetActive(true);
				var iabItemInfos = IABPackageInfo.GetComponent<UIInappPackageInfo>();
				iabItemInfos.InitPromoPackageInfo(dailyOffer);
			}
			else if (param is IABItem)
			{
				IABPackageInfo.SetActive(true);
				var iabItemInfos = IABPackageInfo.GetComponent<UIInappPackageInfo>();
				iabItemInfos.InitPackageInfo(param as IABItem);
			}
			else
			{
				CurrentFeedbackScreen = FeedbackScreen.None;
				return;
			}
		}

		private void OpenShopBoughtScreen(object param)
		{
			// A null or non-IABItem parameter resets the current screen and leaves the panel
			// hidden.
			if (!(param is IABItem))
			{
				CurrentFeedbackScreen = FeedbackScreen.None;
				return;
			}

			ShopBought.SetActive(true);
			var shopBought = ShopBought.GetComponent<UIShopBoughtFeedback>();
			shopBought.InitBoughtFeedback(param as IABItem);
		}

		private void OpenShopErrorScreen()
		{
			ShopError.SetActive(true);
		}

		private void OpenShopRestoreScreen()
		{
			ShopRestore.SetActive(true);
		}

		private void OpenNotFullyEquipdScreen(object param)
		{
			// The panel is shown only when the parameter is a GameScreen, which is then passed to
			// InitFeedbackPanel.
			if (!(param is GameScreen))
			{
				CurrentFeedbackScreen = FeedbackScreen.None;
				return;
			}

			NotFullyEquiped.SetActive(true);
			var notFullyEquiped = NotFullyEquiped.GetComponent<UINotFullyEquiped>();
			notFullyEquiped.InitFeedbackPanel((GameScreen)param);
		}

		private void OpenGambleOrUseSkillCard(object param)
		{
			if (!(param is ActiveSkillData))
			{
				CurrentFeedbackScreen = FeedbackScreen.None;
				return;
			}

			gambleOrUseSkillCard.SetActive(true);
			var gamble = gambleOrUseSkillCard.GetComponent<UIUseRepairUpgradeSkillCard>();
			gamble.Init((ActiveSkillData)param);
		}

		private void OpenFacebookConnectScreen()
		{
			// Activates nothing and only clears the current screen, which OpenFeedbackScreen set
			// just before. The same holds for FacebookInvite.
			CurrentFeedbackScreen = FeedbackScreen.None;
		}

		private void OpenFacebookInviteScreen()
		{
			CurrentFeedbackScreen = FeedbackScreen.None;
		}

		private void OpenOverrideWithCloudSaveScreen()
		{
			OverrideSave.SetActive(true);
		}

		private void OpenChangeLogScreen()
		{
		}

		private void OpenForceUpdate()
		{
			ForceUpdate.SetActive(true);
		}

		private void OpenQuickEquipSkillCard(object param)
		{
			// Unlike most openers, this one initializes the component while the panel is still
			// inactive, so the panel's OnEnable runs after InitScreen. A parameter of another type
			// throws InvalidCastException, and the current screen is not reset.
			UIQuickEquipActiveSkill skillCard = QuickEquipSkillCard.GetComponent<UIQuickEquipActiveSkill>();
			skillCard.InitScreen((ActiveSkillType) param);

			QuickEquipSkillCard.SetActive(true);
		}

		private void OpenConnectionLost()
		{
			ConnectionLost.SetActive (true);
		}

		private void OpenLeagueApplicationVerification()
		{
			leagueApplicationVerification.SetActive (true);
		}

		private void OpenLeagueJoinFailure()
		{
			leagueJoinFailure.SetActive (true);
		}

		private void OpenLeagueJoinTeam()
		{
			leagueJoinTeam.SetActive (true);

		}

		private void OpenLeagueInviteProcessing()
		{
			leagueInviteProcessing.SetActive (true);
		}

		private void OpenAllowNotifications()
		{
			allowNotifications.SetActive (true);
		}

		private void OpenLeagueResultsKnownWelcomeModule()
		{
			leagueResultsKnownWelcomeModule.SetActive(true);
		}

		private void OpenLeagueIntroductionWelcomeModule()
		{
			leagueIntroductionWelcomeModule.SetActive(true);

		}

		private void OpenAskForSkillRepair(object param, object param2)
		{
			// Any parameter that is not ActiveSkillData, null included, clears the current screen
			// and shows nothing.
			if (!(param is ActiveSkillData))
			{
				CurrentFeedbackScreen = FeedbackScreen.None;
				return;
			}

			var dialog = askForSkillRepair.GetComponent<UIAskForRepair>();
			// param2 is unboxed to bool, so a caller that leaves it at its null default, or passes
			// another type, makes this throw. As with quick equip, Init runs before the panel is
			// activated.
			dialog.Init((ActiveSkillData)param, (bool)param2);

			askForSkillRepair.SetActive(true);
		}

		private void OpenIabSaleOfferScreen(object param)
		{
		}
	}
}
