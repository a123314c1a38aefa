// Stand-in for the mobile notifications package's device side (Unity is not on this machine)
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public delegate void NotificationReceivedCallback(AndroidNotificationIntentData data);

    /// <summary>
    /// Keeps the registered channels and the pending notifications instead of handing them to a
    /// device. The host can give the tap intent the app was opened with.
    /// </summary>
    public static class AndroidNotificationCenter
    {
        public static event NotificationReceivedCallback OnNotificationReceived;

        // What the device holds, readable by the host and tests.
        public static readonly List<AndroidNotificationChannel> Channels = new List<AndroidNotificationChannel>();
        public static readonly List<AndroidNotificationIntentData> Scheduled = new List<AndroidNotificationIntentData>();

        // Set by the host when the app is "opened" by tapping a notification.
        public static AndroidNotificationIntentData LastIntent;

        static int nextId = 1;

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            // Registering an id again replaces that channel's settings.
            Channels.RemoveAll(c => c.Id == channel.Id);
            Channels.Add(channel);
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            if (!Channels.Exists(c => c.Id == channelId))
            {
                Debug.LogError("Notification channel not registered: " + channelId);
                return -1;
            }

            int id = nextId++;
            Scheduled.Add(new AndroidNotificationIntentData(id, channelId, notification));
            Debug.Log("Notification scheduled: id " + id + " channel " + channelId + " at " + notification.FireTime
                + " \"" + notification.Title + "\" \"" + notification.Text + "\"");
            return id;
        }

        public static void CancelAllNotifications()
        {
            Scheduled.Clear();
        }

        public static AndroidNotificationIntentData GetLastNotificationIntent()
        {
            return LastIntent;
        }
    }
}
