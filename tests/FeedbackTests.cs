/*
 * Tests how the feedback controller opens, fills and closes its dialogs. The constructor rebuilds
 * the controller's scene by reflection. Every GameObject field declared on the controller becomes
 * an inactive child named after the field, carrying the panel type listed in Panels, and each of
 * that panel's own private fields gets a child object, or a Text when the field is Text. The three
 * static screen events are recorded as strings in one list, so tests can assert both which dialog
 * is active and the exact order of change, open and close notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.Inapp_Billing;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using TinyArmies.UI.Feedback;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FeedbackTests : EngineTest
{
	/// <summary>
	/// Dialog field names whose panel is a specific subclass; any other dialog gets
	/// UIFeedbackPanelBase.
	/// </summary>
	private static readonly Dictionary<string, Type> Panels = new Dictionary<string, Type>
	{
		{ "IABPackageInfo", typeof(UIInappPackageInfo) }, { "NotEnoughCurrency", typeof(UINotEnoughCurrency) },
		{ "NotFullyEquiped", typeof(UINotFullyEquiped) }, { "gambleOrUseSkillCard", typeof(UIUseRepairUpgradeSkillCard) },
		{ "ShopBought", typeof(UIShopBoughtFeedback) }, { "ExchangeGlobes", typeof(UIExchangeToMana) },
		{ "VideoChestResult", typeof(UIVideoRewardResult) }, { "QuickEquipSkillCard", typeof(UIQuickEquipActiveSkill) },
		{ "askForSkillRepair", typeof(UIAskForRepair) }
	};
	private static readonly ActiveSkillData Dragon = new ActiveSkillData { SkillType = ActiveSkillType.Dragon, Stars = 3 };
	private static readonly IABItem Pack = new IABItem { Title = "Gold pack", Description = "5000 gold", Price = "1.99" };

	private readonly UIFeedbackController fc;
	private readonly List<string> events = new List<string>();

	/// <summary>The controller as the scene holds it: every dialog an inactive direct child, the panels with their texts.</summary>
	public FeedbackTests()
	{
		fc = new GameObject("Feedback").AddComponent<UIFeedbackController>();
		// DeclaredOnly keeps inherited fields out, so only the controller's own dialog references
		// are replaced.
		foreach (var f in typeof(UIFeedbackController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(GameObject)))
		{
			var dialog = new GameObject(f.Name);
			dialog.transform.SetParent(fc.transform);
			dialog.SetActive(false);
			var panel = dialog.AddComponent(Panels.GetValueOrDefault(f.Name, typeof(UIFeedbackPanelBase)));
			foreach (var part in panel.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				var go = new GameObject(part.Name);
				go.transform.SetParent(dialog.transform);
				// Text fields get a real Text so their shown string can be read back; any other
				// field receives the bare child object.
				part.SetValue(panel, part.FieldType == typeof(Text) ? go.AddComponent<Text>() : (object)go);
			}
			f.SetValue(fc, dialog);
		}
		// Screen changes are logged by name and opens and closes as fixed words, so one list keeps
		// the order of all three.
		UIFeedbackController.OnFeedbackScreenChanged += s => events.Add(s.ToString());
		UIFeedbackController.OnFeedbackScreenOpened += () => events.Add("opened");
		UIFeedbackController.OnFeedbackScreenClosed += () => events.Add("closed");
	}

	private GameObject Dialog(string field) { return (GameObject)Get(fc, field); }

	/// <summary>The dialog's texts in field order, and its other parts as on/off.</summary>
	private string Shown(string field)
	{
		// Reads the panel's own fields in declaration order: each Text becomes its text and each
		// other part becomes on or off by activeSelf, all joined with spaces.
		var panel = Dialog(field).GetComponent<UIFeedbackPanelBase>();
		return string.Join(" ", panel.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Select(f => f.GetValue(panel))
			.Select(v => v is Text t ? t.text : ((GameObject)v).activeSelf ? "on" : "off"));
	}

	private string[] OpenDialogs()
	{
		return Enumerable.Range(0, fc.transform.childCount).Select(fc.transform.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name).ToArray();
	}

	[Fact]
	public void NotEnoughCurrencyShowsTheMissingRewardAndItsCloseButtonClosesIt()
	{
		fc.OpenFeedbackScreen(FeedbackScreen.NotEnoughCurrency, new Reward(RewardType.Gold, 200));
		Assert.Equal("200 Gold", Shown("NotEnoughCurrency"));
		Assert.True(fc.IsAnyFeedbackScreenOpen());

		Dialog("NotEnoughCurrency").GetComponent<UIFeedbackPanelBase>().ActionClose();
		Assert.False(fc.IsAnyFeedbackScreenOpen());
		Assert.Equal(FeedbackScreen.None, fc.CurrentFeedbackScreen);
		Assert.Equal(FeedbackScreen.NotEnoughCurrency, fc.PreviousActiveFeedbackScreen);
		// Expected order: the change to NotEnoughCurrency, its open, then the switch to None
		// before the closed notice.
		Assert.Equal(new[] { "NotEnoughCurrency", "opened", "None", "closed" }, events);
	}

	#region parameter init per screen type
	[Fact]
	public void EachScreenShowsOnlyItsOwnDialogInitialisedWithItsParameters()
	{
		var param = new Dictionary<FeedbackScreen, object[]>
		{
			{ FeedbackScreen.IABPackageInfo, new object[] { new DailyOffer { Title = "Daily", Description = "3 skills", Price = "0.99" } } },
			{ FeedbackScreen.ShopBought, new object[] { Pack } },
			{ FeedbackScreen.NotFullyEquiped, new object[] { GameScreen.SkillCardMenu } },
			{ FeedbackScreen.GambleOrUseSkillCard, new object[] { Dragon } },
			{ FeedbackScreen.ExchangeGlobes, new object[] { new Reward(RewardType.Globes, 50) } },
			{ FeedbackScreen.VideoChestResult, new object[] { new ChestOffer { Reward = new Reward(RewardType.Rubies, 30) } } },
			{ FeedbackScreen.QuickEquipSkillCard, new object[] { ActiveSkillType.Sword } },
			{ FeedbackScreen.AskForSkillRepair, new object[] { Dragon, true } },
			{ FeedbackScreen.NotEnoughCurrency, new object[] { new Reward(RewardType.Rubies, 5) } }
		};
		// These screens' dialog field names differ from their enum names; the comparison below
		// also ignores case, and every other screen is expected under its own name.
		var names = new Dictionary<FeedbackScreen, string>
		{
			{ FeedbackScreen.ExitGame, "ExitScreen" }, { FeedbackScreen.NoInternetConnection, "NotInternetConnection" },
			{ FeedbackScreen.OverrideWithCloudSave, "OverrideSave" }, { FeedbackScreen.SpecialOfferAnnouncer, "SpecialOfferAnouncer" },
			{ FeedbackScreen.LeagueIntroductionWM, "leagueIntroductionWelcomeModule" }, { FeedbackScreen.LeagueResultsKnownWM, "leagueResultsKnownWelcomeModule" }
		};
		var showNothing = new[] { FeedbackScreen.None, FeedbackScreen.FacebookConnect, FeedbackScreen.FacebookInvite };
		foreach (var s in Enum.GetValues<FeedbackScreen>().Except(showNothing))
		{
			// Closing everything first means only the screen just opened can be active, so Single
			// checks that each screen shows only its own dialog.
			fc.CloseAllFeedbackScreens();
			// Screens without listed parameters get two nulls, passed as both arguments.
			var p = param.GetValueOrDefault(s, new object[2]);
			fc.OpenFeedbackScreen(s, p[0], p.Length > 1 ? p[1] : null);
			Assert.Equal(s, fc.CurrentFeedbackScreen);
			Assert.Equal(names.GetValueOrDefault(s, s.ToString()).ToLower(), OpenDialogs().Single().ToLower());
		}
		// The texts read back follow the parameters above; for example, the 50-globe reward shows
		// only its amount, while the other rewards show amount and type.
		Assert.Equal("Daily 3 skills 0.99 on", Shown("IABPackageInfo"));
		Assert.Equal("Gold pack", Shown("ShopBought"));
		Assert.Equal("SkillCardMenu", Shown("NotFullyEquiped"));
		Assert.Equal("Dragon 3", Shown("gambleOrUseSkillCard"));
		Assert.Equal("50", Shown("ExchangeGlobes"));
		Assert.Equal("30 Rubies", Shown("VideoChestResult"));
		Assert.Equal("Sword", Shown("QuickEquipSkillCard"));
		Assert.Equal("Dragon on", Shown("askForSkillRepair"));
		Assert.Equal("5 Rubies", Shown("NotEnoughCurrency"));
	}

	[Fact]
	public void AWrongParameterResetsTheScreenToNoneAndShowsNothing()
	{
		var guarded = new[] { FeedbackScreen.NotEnoughCurrency, FeedbackScreen.IABPackageInfo, FeedbackScreen.ShopBought, FeedbackScreen.NotFullyEquiped,
			FeedbackScreen.GambleOrUseSkillCard, FeedbackScreen.AskForSkillRepair, FeedbackScreen.VideoChestResult };
		foreach (var s in guarded)
		{
			events.Clear();
			// A null first parameter is the wrong kind for each of these screens. The test expects
			// the change to the screen, an immediate change back to None, then opened, and no
			// dialog left active.
			fc.OpenFeedbackScreen(s, null);
			Assert.Equal(FeedbackScreen.None, fc.CurrentFeedbackScreen);
			Assert.Empty(OpenDialogs());
			Assert.Equal(new[] { s.ToString(), "None", "opened" }, events);
		}
	}
	#endregion

	#region events and previous screen
	[Fact]
	public void ScreensWithoutADialogResetAtOnceAndNoneIsNotOpened()
	{
		// A screen with no dialog changes straight back to None and still reports opened, while
		// opening None reports only the change.
		fc.OpenFeedbackScreen(FeedbackScreen.FacebookInvite);
		fc.OpenFeedbackScreen(FeedbackScreen.None);
		Assert.Equal(new[] { "FacebookInvite", "None", "opened", "None" }, events);
		Assert.Empty(OpenDialogs());
	}

	[Fact]
	public void PreviousScreenSkipsNone()
	{
		fc.OpenFeedbackScreen(FeedbackScreen.ShopBought, Pack);
		fc.CloseFeedbackScreen(Dialog("ShopBought"));
		// Closing ShopBought sets the screen to None, yet after ShopError opens the previous
		// screen is still ShopBought, so None is not recorded as previous.
		fc.OpenFeedbackScreen(FeedbackScreen.ShopError);
		Assert.Equal(FeedbackScreen.ShopBought, fc.PreviousActiveFeedbackScreen);
	}
	#endregion

	#region closing and open checks
	[Fact]
	public void CloseAllHidesEveryDialogAndTellsOnce()
	{
		fc.OpenFeedbackScreen(FeedbackScreen.VideoChestResult, new ChestOffer { Reward = new Reward(RewardType.Gold, 1) });
		fc.OpenFeedbackScreen(FeedbackScreen.ExitLiveGame);
		fc.OpenRegionLock();
		// Events from the three opens are cleared, so the asserts show that closing several
		// dialogs, region lock included, reports None and closed only once.
		events.Clear();
		fc.CloseAllFeedbackScreens();
		Assert.Empty(OpenDialogs());
		Assert.Equal(new[] { "None", "closed" }, events);
	}

	[Fact]
	public void RegionLockCountsAsOpenWithoutBeingTheCurrentScreen()
	{
		Assert.False(fc.IsAnyFeedbackScreenOpen());
		// Region lock opens its dialog without changing the current screen or firing any event.
		fc.OpenRegionLock();
		Assert.True(fc.IsAnyFeedbackScreenOpen());
		Assert.Equal(FeedbackScreen.None, fc.CurrentFeedbackScreen);
		Assert.Empty(events);
	}

	[Fact]
	public void ExitLiveGameHidesWithoutClearingTheCurrentScreen()
	{
		fc.OpenFeedbackScreen(FeedbackScreen.ExitLiveGame);
		// Hiding this screen leaves CurrentFeedbackScreen as ExitLiveGame and fires neither a
		// change nor a closed event.
		fc.CloseExitLiveGameFeedbackScreen();
		Assert.False(fc.IsAnyFeedbackScreenOpen());
		Assert.Equal(FeedbackScreen.ExitLiveGame, fc.CurrentFeedbackScreen);
		Assert.Equal(new[] { "ExitLiveGame", "opened" }, events);
	}

	[Fact]
	public void IabFeedbackIsTheBoughtDialogOnly()
	{
		fc.OpenFeedbackScreen(FeedbackScreen.IABPackageInfo, Pack);
		// Here the panel's last part is off, whereas the daily offer above left it on.
		Assert.Equal("Gold pack 5000 gold 1.99 off", Shown("IABPackageInfo"));
		// The package info dialog is open but not counted; only ShopBought makes
		// IsIabFeedbackActive true.
		Assert.False(fc.IsIabFeedbackActive());
		fc.OpenFeedbackScreen(FeedbackScreen.ShopBought, Pack);
		Assert.True(fc.IsIabFeedbackActive());
	}

	[Fact]
	public void ForceUpdateOpensOnlyWhenBalancingAsksForIt()
	{
		// With no Balancing instance the check fails. A fresh instance still fails until its
		// ForceUpdate flag is set, and then ForceUpdate is the only open dialog.
		Balancing.Instance = null;
		Assert.False(fc.CheckForOpenForceUpdate());
		var balancing = Make<Balancing>();
		Assert.False(fc.CheckForOpenForceUpdate());
		balancing.ForceUpdate = true;
		Assert.True(fc.CheckForOpenForceUpdate());
		Assert.Equal(new[] { "ForceUpdate" }, OpenDialogs());
	}
	#endregion
}
