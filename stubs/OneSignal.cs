// Stand-in for the OneSignal push SDK (OneSignal, OneSignalPush.MiniJSON): keeps the handlers that
// EndInit registers and hands them what the host delivers. No push service is reached.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal {
	public enum LOG_LEVEL { NONE, VERBOSE }
	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }
	public delegate void NotificationReceived(OSNotification notification);
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	static NotificationReceived received;
	static NotificationOpened opened;
	static OSInFocusDisplayOption display;

	public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel) { }

	public static UnityBuilder StartInit(string appId, string googleProjectNumber) {
		Debug.Log("OneSignal started for " + appId + ", project " + googleProjectNumber);
		return new UnityBuilder();
	}

	public class UnityBuilder {
		NotificationReceived onReceived;
		NotificationOpened onOpened;
		OSInFocusDisplayOption inFocus;
		public UnityBuilder HandleNotificationReceived(NotificationReceived handler) { onReceived = handler; return this; }
		public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { onOpened = handler; return this; }
		public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption option) { inFocus = option; return this; }
		public void EndInit() {
			received = onReceived;
			opened = onOpened;
			display = inFocus;
		}
	}

	/// <summary>Delivers a notification as the push service would: opened when a tap (and maybe a
	/// button) opened it, else received while the app is in focus.</summary>
	public static void Deliver(string body, Dictionary<string, object> additionalData, bool tapped, string buttonId = null) {
		var notification = new OSNotification { displayType = display, payload = new OSNotificationPayload { body = body, additionalData = additionalData } };
		if (tapped) opened?.Invoke(new OSNotificationOpenedResult { notification = notification, action = new OSNotificationAction { actionID = buttonId } });
		else received?.Invoke(notification);
	}
}

public class OSNotification {
	public OSNotificationPayload payload;
	public OneSignal.OSInFocusDisplayOption displayType;
}
public class OSNotificationPayload {
	public string body;
	public Dictionary<string, object> additionalData;
}
public class OSNotificationAction {
	public string actionID;
}
public class OSNotificationOpenedResult {
	public OSNotification notification;
	public OSNotificationAction action;
}

namespace OneSignalPush.MiniJSON {
	public static class Json {
		public static string Serialize(object obj) => System.Text.Json.JsonSerializer.Serialize(obj);
	}
}
