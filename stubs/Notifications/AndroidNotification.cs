// Stand-in for the mobile notifications package's data types (Unity is not on this machine)
using System;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None,
        Low,
        Default,
        High
    }

    // One notification as the game fills it in.
    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
        public string LargeIcon { get; set; }
        public string SmallIcon { get; set; }
    }

    // A channel notifications are sent on; it must be registered before sending.
    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }
        public bool CanShowBadge { get; set; }
    }

    // A sent notification with the id and channel the device gave it.
    public class AndroidNotificationIntentData
    {
        public int Id { get; }
        public string Channel { get; }
        public AndroidNotification Notification { get; }

        public AndroidNotificationIntentData(int id, string channel, AndroidNotification notification)
        {
            Id = id;
            Channel = channel;
            Notification = notification;
        }
    }
}
