using System;
using I2.Loc;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>Small conversions the scripts share.</summary>
	public static class Helpers
	{
		static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime TimeFromUnixTimestamp(int timestamp)
		{
			return UnixEpoch.AddSeconds(timestamp);
		}

		public static int UnixTimestampFromDateTime(DateTime time)
		{
			return (int)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}

		/// <summary>Destroys every child of the slot (at the end of the frame, as Destroy does).</summary>
		public static void ClearSlot(UnityEngine.GameObject slot)
		{
			for (int i = 0; i < slot.transform.childCount; i++) UnityEngine.Object.Destroy(slot.transform.GetChild(i).gameObject);
		}

		/// <summary>Hours (all of them), minutes and seconds: 05:59:59.</summary>
		public static string GetFullClockTimerFormSpawn(TimeSpan time)
		{
			return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}

		/// <summary>The two largest units: 2d 5h, 5h 59m, 3m 7s, 7s (0s once the time is up).</summary>
		public static string GetTimeStringFromTimeSpan(TimeSpan time)
		{
			if (time.TotalDays >= 1) return string.Format("{0}d {1}h", (int)time.TotalDays, time.Hours);
			if (time.TotalHours >= 1) return string.Format("{0}h {1}m", time.Hours, time.Minutes);
			if (time.TotalMinutes >= 1) return string.Format("{0}m {1}s", time.Minutes, time.Seconds);
			return string.Format("{0}s", Math.Max(0, time.Seconds));
		}

		/// <summary>The term's text in the current language; the term itself when there is none.</summary>
		public static string GetLocalizedString(string term)
		{
			return ScriptLocalization.Get(term) ?? term;
		}

		/// <summary>The hero's name from the term Hero.Name.&lt;id&gt;.</summary>
		public static string GetLocalizedHeroNameFormHeroId(int heroId)
		{
			return GetLocalizedString("Hero.Name." + heroId);
		}

		/// <summary>A point on the ground (x, z) as the two floats the network sends, and back (y = 0).</summary>
		public static Vector2 Vector3ToVector2(Vector3 v)
		{
			return new Vector2(v.x, v.z);
		}

		public static Vector3 Vector2ToVector3(Vector2 v)
		{
			return new Vector3(v.x, 0, v.y);
		}

		/// <summary>Loads the image at url into the image's sprite; a failed load leaves the sprite.</summary>
		public static System.Collections.IEnumerator LoadImage(UnityEngine.UI.Image image, string url)
		{
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				Texture2D texture = www.texture;
				image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
		}
	}
}
