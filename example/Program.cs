using System.Reflection;
using CodeStage.AntiCheat.Detectors;
using TinyArmies;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using TinyArmies.UI.Feedback;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It builds the objects of the game's first scene with the
/// inspector fields the scripts read, runs a few simulated seconds and prints the log.
/// </summary>
public static class Program
{
	/// <summary>Arguments: the ports of the storage and backend stand-ins (README); without them the game runs offline.</summary>
	public static void Main(string[] args)
	{
		Debug.isDebugBuild = true;
		var storage = args.Length > 0 ? "http://127.0.0.1:" + args[0] + "/" : "http://127.0.0.1:1/";
		var backend = args.Length > 1 ? "http://127.0.0.1:" + args[1] + "/" : "http://127.0.0.1:1/";
		EngineHost.MapUrl("https://storage.example/", storage);
		EngineHost.MapUrl("https://backend.example/", backend);
		var kept = new GameObject("Controllers");
		kept.AddComponent<DontDestroyOnLoad>();

		Balancing.OnBalancingUpdated += () => DebugController.Log("Balancing: max level " + Balancing.Instance.MaxPlayerLevel + ", " + Balancing.Instance.LeagueTeams.Count + " league teams");
		Build<Balancing>("Balancing", ("PlayerLevelXpCurve", new AnimationCurve(new Keyframe(1, 100, 100, 100), new Keyframe(50, 5000, 100, 100))));
		var cheat = Build<CheatDetection>("CheatDetection");
		ObscuredCheatingDetector.StartDetection(cheat.OnObscuredTypeCheatingDetected);
		Build<GameState>("GameState");
		Build<AnalyticsController>("AnalyticsController");
		Build<ServerCommunicationController>("ServerCommunicationController");
		Build<TimeController>("TimeController");
		Build<NetworkController>("NetworkController");
		Build<TutorialController>("TutorialController");
		Build<PerformanceMonitorController>("PerformanceMonitor");
		var saveObject = new GameObject("SaveController");
		saveObject.AddComponent<CloudSaveAndroid>();
		saveObject.AddComponent<SaveController>();
		SaveController.OnSaveGameLoaded += () => DebugController.Log("Save game loaded");

		// The feedback dialogs: each an inactive child of the controller, the not-enough-currency one with its texts.
		var feedback = Build<UIFeedbackController>("FeedbackController");
		var amountText = new GameObject("Amount").AddComponent<Text>();
		var currencyText = new GameObject("Currency").AddComponent<Text>();
		foreach (var f in typeof(UIFeedbackController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (f.FieldType != typeof(GameObject)) continue;
			var dialog = new GameObject(f.Name);
			dialog.transform.SetParent(feedback.transform);
			dialog.SetActive(false);
			if (f.Name == "NotEnoughCurrency") Fill(dialog.AddComponent<UINotEnoughCurrency>(), ("textAmount", amountText), ("textCurrency", currencyText));
			else dialog.AddComponent<UIFeedbackPanelBase>();
			f.SetValue(feedback, dialog);
		}

		var pages = new GameObject[2];
		var indicators = new UIPageIndicator[2];
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i] = new GameObject("WelcomePage" + i);
			pages[i].SetActive(i == 0);
			indicators[i] = Build<UIPageIndicator>("PageIndicator" + i, ("ImageOpen", new GameObject().AddComponent<Image>()), ("ImageClosed", new GameObject().AddComponent<Image>()));
		}
		var welcome = Build<UIWelcomeModule>("WelcomeModule", ("pages", pages), ("pageIndicators", indicators));

		EngineHost.RunSeconds(1f);
		Level.AddXp(250);
		DebugController.Log("Level " + (int)Level.PlayerLevel + ", XP " + (int)Level.CurrentXp + " (" + Level.GetXpAmountForLevelUp() + " to the next level), gold " + (int)CurrencyGold.Gold + ", user id " + GameState.Instance.UserIdFromServer);
		SaveController.Instance.Save();
		feedback.OpenFeedbackScreen(FeedbackScreen.NotEnoughCurrency, new Reward(RewardType.Rubies, 30));
		DebugController.Log("Dialog " + feedback.CurrentFeedbackScreen + ": " + amountText.text + " " + currencyText.text);
		feedback.GetComponentInChildren<UINotEnoughCurrency>().ActionClose();
		welcome.ActionNextPage();
		DebugController.Log("Welcome page 2 shown: " + pages[1].activeSelf);
		welcome.ActionNextPage();
		DebugController.Log("Welcome module closed: " + !welcome.gameObject.activeSelf);
		EngineHost.RunSeconds(2f);
		DebugController.Log("Ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s");
	}

	/// <summary>Adds a component on a new inactive object, sets its inspector fields, then activates it (Awake sees them).</summary>
	private static T Build<T>(string name, params (string field, object value)[] fields) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		var component = Fill(go.AddComponent<T>(), fields);
		go.SetActive(true);
		return component;
	}

	private static T Fill<T>(T component, params (string field, object value)[] fields) where T : Component
	{
		foreach (var (field, value) in fields)
		{
			for (var t = component.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(component, value); break; }
			}
		}
		return component;
	}
}
