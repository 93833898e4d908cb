using System;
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

		/// <summary>A point on the ground (x, z) as the two floats the network sends, and back (y = 0).</summary>
		public static Vector2 Vector3ToVector2(Vector3 v)
		{
			return new Vector2(v.x, v.z);
		}

		public static Vector3 Vector2ToVector3(Vector2 v)
		{
			return new Vector3(v.x, 0, v.y);
		}
	}
}
