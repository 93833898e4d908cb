using System.Reflection;
using TinyArmies;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It builds the objects of the game's first scene with the
/// inspector fields the scripts read, runs a few simulated seconds and prints the log.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Debug.isDebugBuild = true;
		var kept = new GameObject("Controllers");
		kept.AddComponent<DontDestroyOnLoad>();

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
		var component = go.AddComponent<T>();
		foreach (var (field, value) in fields)
		{
			for (var t = typeof(T); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(component, value); break; }
			}
		}
		go.SetActive(true);
		return component;
	}
}
