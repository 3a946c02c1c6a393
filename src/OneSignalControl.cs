using UnityEngine;
using OneSignalPush.MiniJSON;
using System.Collections.Generic;

/// <summary>
/// Starts OneSignal push. The handlers are static so they stay valid without this component.
/// </summary>
public class OneSignalControl : MonoBehaviour
{
    private static string extraMessage;
    static OneSignal.NotificationReceived receivedHandler;
    static OneSignal.NotificationOpened openedHandler;

    public void StartPush(string appID, string googleProjectNumber = null)
    {
        // Clears any message kept from an earlier call, since the field is static.
        extraMessage = null;

        // Verbose log output with no on-screen alerts.
        OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.VERBOSE, OneSignal.LOG_LEVEL.NONE);

        // Handlers must be attached before EndInit. The Notification display option shows the
        // system notification even while the app is in focus.
        OneSignal.StartInit(appID, googleProjectNumber)
            .HandleNotificationReceived(HandleNotificationReceived)
            .HandleNotificationOpened(HandleNotificationOpened)
            .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.Notification)
            .EndInit();
    }

    // Called when your app is in focus and a notificaiton is recived.
    // The name of the method can be anything as long as the signature matches.
    // Method must be static or this object should be marked as DontDestroyOnLoad
    private static void HandleNotificationReceived(OSNotification notification)
    {
        OSNotificationPayload payload = notification.payload;
        string message = payload.body;
        print("OneSignalControl:HandleNotificationReceived: " + message);
        print("displayType: " + notification.displayType);

        // Holds only the latest event text; each notification overwrites it.
        extraMessage = "Notification received with text: " + message;

        Dictionary<string, object> additionalData = payload.additionalData;

        if (additionalData == null)
        {
            Debug.Log("[HandleNotificationReceived] Additional Data == null");
        }
        else
        {
            Debug.Log("[HandleNotificationReceived] message " + message + ", additionalData: " + Json.Serialize(additionalData));
        }
    }

    // Called when a notification is opened.
    // The name of the method can be anything as long as the signature matches.
    // Method must be static or this object should be marked as DontDestroyOnLoad
    public static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        OSNotificationPayload payload = result.notification.payload;
        string message = payload.body;
        string actionID = result.action.actionID;
        print("OneSignalControl:HandleNotificationOpened: " + message);

        extraMessage = "Notification opened with text: " + message;

        Dictionary<string, object> additionalData = payload.additionalData;

        if (additionalData == null)
        {
            Debug.Log("[HandleNotificationOpened] Additional Data == null");
        }
        else
        {
            Debug.Log("[HandleNotificationOpened] message " + message + ", additionalData: " + Json.Serialize(additionalData));
        }
        // A button id, when present, replaces the opened-text message.
        if (actionID != null)
        {
            extraMessage = "Pressed ButtonId: " + actionID;
        }
    }
}
