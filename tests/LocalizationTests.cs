using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests : EngineTest
{
	[Fact]
	public void UnknownTermGivesNull()
	{
		Assert.Null(ScriptLocalization.Get("No.Such.Term"));
	}

	[Fact]
	public void LocalizeShowsItsTermAndFollowsTheLanguage()
	{
		var text = new GameObject("label").AddComponent<Text>();
		text.gameObject.AddComponent<Localize>().SetTerm("Score", null);
		Assert.Equal("points", text.text);
		LocalizationManager.CurrentLanguage = "German";
		Assert.Equal("Punkte", text.text);
	}
}
