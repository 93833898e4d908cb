// Stands in for the Google Play games service (achievements and events) of the Google Play plug-in:
// a sign-in service that is not here, so it keeps what was unlocked and submitted, and logs it.
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePlayManager : Singleton<GooglePlayManager>
{
	public readonly List<string> UnlockedAchievements = new List<string>();

	public void UnlockAchievementById(string achievementId)
	{
		if (UnlockedAchievements.Contains(achievementId)) return;
		UnlockedAchievements.Add(achievementId);
		Debug.Log("GooglePlay: achievement unlocked " + achievementId);
	}
}

public class GooglePlayEvents : Singleton<GooglePlayEvents>
{
	public readonly Dictionary<string, int> Events = new Dictionary<string, int>();

	public void SumbitEvent(string eventId, int count = 1)
	{
		int total;
		Events.TryGetValue(eventId, out total);
		Events[eventId] = total + count;
		Debug.Log("GooglePlay: event " + eventId + " +" + count + " = " + (total + count));
	}
}
