using System;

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
	}
}
