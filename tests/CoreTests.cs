/*
 * Tests small engine-facing pieces one at a time: circle geometry, conditional logging, timed
 * destruction, objects kept across a scene load, a looping sprite animation and paged welcome
 * screens. Objects are built inactive through Make and Set, so private fields are filled before
 * they enable. Time is then advanced with EngineHost and the resulting state is asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TinyArmies;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CoreTests : EngineTest
{
	private class TriggerCounter : MonoBehaviour
	{
		public int Count;
		private void Trigger() { Count++; }
	}

	private static Circle C(float x, float y, float r) => new Circle { Center = new Vector2(x, y), Radius = r };

	[Fact]
	public void CirclesIntersectWhenTouchingAndContainNestedOnes()
	{
		// Centers 5 apart with radii 2 and 3 just touch, and touching counts as intersecting; at
		// 5.1 there is a gap of 0.1.
		Assert.True(C(0, 0, 2).Intersects(C(5, 0, 3)));
		Assert.False(C(0, 0, 2).Intersects(C(5.1f, 0, 3)));
		// Distance 3 plus inner radius 2 reaches exactly 5, so it is contained; 3.1 plus 2 reaches
		// 5.1, so it is not.
		Assert.True(C(0, 0, 5).Contains(C(3, 0, 2)));
		Assert.False(C(0, 0, 5).Contains(C(3.1f, 0, 2)));
		Assert.False(C(0, 0, 2).Contains(C(0, 0, 3)));
	}

	[Fact]
	public void LogsOnlyInDebugBuildsAndTheEditor()
	{
		var output = new StringWriter();
		var previous = Console.Out;
		Console.SetOut(output);
		try
		{
			// Neither flag is set yet, so this message must not print; each later call shows that
			// either flag alone enables output.
			DebugController.Log("release");
			Application.isEditor = true;
			DebugController.LogWarning("editor");
			Application.isEditor = false;
			Debug.isDebugBuild = true;
			DebugController.LogError("debug build");
		}
		finally { Console.SetOut(previous); }
		var text = output.ToString();
		Assert.DoesNotContain("release", text);
		Assert.Contains("editor", text);
		Assert.Contains("debug build", text);
	}

	[Fact]
	public void DelayedDestroyRemovesItsObjectAfterTheDelay()
	{
		var destroyer = Make<DelayedDestroyGo>();
		destroyer.Init(1f);
		// With a 1-second delay the object survives 0.9 seconds and is gone by 1.1.
		EngineHost.RunSeconds(0.9f);
		Assert.True(destroyer.gameObject != null);
		EngineHost.RunSeconds(0.2f);
		Assert.True(destroyer.gameObject == null);
	}

	[Fact]
	public void KeptObjectAndItsChildrenSurviveASceneLoad()
	{
		var kept = Make<DontDestroyOnLoad>();
		var child = new GameObject("child");
		child.transform.SetParent(kept.transform);
		var other = new GameObject("other");
		SceneManager.LoadScene("Next");
		EngineHost.Frame();
		Assert.True(kept != null && child != null);
		Assert.True(other == null);
	}

	[Fact]
	public void SpriteAnimationCyclesAndTriggersAfterEachPass()
	{
		var sprites = new List<Sprite> { new Sprite(), new Sprite() };
		var counter = Make<TriggerCounter>();
		var go = new GameObject("anim");
		// The object stays inactive until every field is set, so the animation starts with them in
		// place.
		go.SetActive(false);
		var image = go.AddComponent<Image>();
		var anim = go.AddComponent<UISpriteAnimation>();
		Set(anim, "image", image);
		Set(anim, "sprites", sprites);
		Set(anim, "loop", true);
		Set(anim, "loopDelay", 1f);
		Set(anim, "callOnCompleteGo", counter.gameObject);
		go.SetActive(true);
		// By 0.7 seconds one pass has ended and triggered once; the 1.2 further seconds cover the
		// 1-second loop delay and a second pass.
		EngineHost.RunSeconds(0.45f);
		Assert.Null(image.sprite);
		EngineHost.RunSeconds(0.25f);
		Assert.Same(sprites[1], image.sprite);
		Assert.Equal(1, counter.Count);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal(2, counter.Count);
	}

	[Fact]
	public void WelcomePagesMoveOnAndTheLastPageCloses()
	{
		var pages = new GameObject[3];
		var indicators = new UIPageIndicator[3];
		for (int i = 0; i < 3; i++)
		{
			pages[i] = new GameObject("page" + i);
			pages[i].SetActive(i == 0);
			indicators[i] = Make<UIPageIndicator>("indicator" + i, true, ("ImageOpen", new GameObject().AddComponent<Image>()), ("ImageClosed", new GameObject().AddComponent<Image>()));
		}
		var module = Make<UIWelcomeModule>("welcome", true, ("pages", pages), ("pageIndicators", indicators));
		// Two advances reach the last page, and a third past it hides the whole module.
		module.ActionNextPage();
		module.ActionNextPage();
		Assert.False(pages[1].activeSelf);
		Assert.True(pages[2].activeSelf);
		Assert.True(((Image)Get(indicators[2], "ImageOpen")).enabled);
		Assert.False(((Image)Get(indicators[2], "ImageClosed")).enabled);
		Assert.False(((Image)Get(indicators[1], "ImageOpen")).enabled);
		module.ActionNextPage();
		Assert.False(module.gameObject.activeSelf);
	}
}
