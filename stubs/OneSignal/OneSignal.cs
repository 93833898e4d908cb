// Stands in for the OneSignal push service's SDK on the device: init with an opened-notification handler,
// the device's ids (given at init), push registration and tags (kept and logged). The host side plays
// the user tapping a push with OpenNotification; a tap before init is delivered once the handler is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);
	public delegate void IdsAvailableCallback(string playerID, string pushToken);

	public class UnityBuilder
	{
		internal NotificationOpened opened;

		/// <summary>Prompting is not played here, so the settings change nothing.</summary>
		public UnityBuilder Settings(Dictionary<string, bool> settings) { return this; }
		public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }

		public void EndInit()
		{
			builder = this;
			userId = Guid.NewGuid().ToString();
			pushToken = Guid.NewGuid().ToString("N");
			Debug.Log("OneSignal: initialised, user " + userId);
			foreach (var callback in idsWaiting) callback(userId, pushToken);
			idsWaiting.Clear();
			foreach (var result in openedWaiting) Deliver(result);
			openedWaiting.Clear();
		}
	}

	static UnityBuilder builder;
	static readonly List<IdsAvailableCallback> idsWaiting = new List<IdsAvailableCallback>();
	static readonly List<OSNotificationOpenedResult> openedWaiting = new List<OSNotificationOpenedResult>();

	/// <summary>The device's ids, set at init.</summary>
	static string userId, pushToken;
	public static bool RegisteredForPush { get; private set; }
	public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

	static OneSignal()
	{
		EngineHost.OnReset += () =>
		{
			builder = null; userId = pushToken = null; RegisteredForPush = false;
			Tags.Clear(); idsWaiting.Clear(); openedWaiting.Clear();
		};
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber) { return new UnityBuilder(); }

	/// <summary>Answers at once after init, else at init.</summary>
	public static void IdsAvailable(IdsAvailableCallback callback)
	{
		if (builder != null) callback(userId, pushToken);
		else idsWaiting.Add(callback);
	}

	public static void RegisterForPushNotifications()
	{
		RegisteredForPush = true;
		Debug.Log("OneSignal: registered for push notifications");
	}

	public static void SendTag(string key, string value)
	{
		Tags[key] = value;
		Debug.Log("OneSignal: tag " + key + " = " + value);
	}

	/// <summary>Host side: the user taps a push carrying this data.</summary>
	public static void OpenNotification(Dictionary<string, object> additionalData)
	{
		var result = new OSNotificationOpenedResult { notification = new OSNotification { payload = new OSNotificationPayload { additionalData = additionalData } } };
		if (builder == null) openedWaiting.Add(result);
		else Deliver(result);
	}

	static void Deliver(OSNotificationOpenedResult result)
	{
		if (builder.opened != null) builder.opened(result);
	}
}

public class OSNotificationOpenedResult
{
	public OSNotification notification;
}

public class OSNotification
{
	public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
	public Dictionary<string, object> additionalData;
}
