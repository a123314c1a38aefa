/*
 * Schedules a week of daily local Android notifications on start and records when the app is
 * opened from one. Start first checks for a tap. RegisterNotifications then cancels everything
 * pending and, based on the saved session count, queues seven messages on channel "1", one per day
 * from one to seven days ahead. Saved values come from SaveManager, which also backs the
 * next-notification time property.
 */
using UnityEngine;
using Unity.Notifications.Android;
using System;

public class NotificationsManager : MonoBehaviour
{
    /// <summary>
    /// Static and excluded from serialization, so one value is shared by all instances and none is
    /// stored in scenes or prefabs.
    /// </summary>
    [NonSerialized]
    public static bool NotificationTap = false;

    private const string inactiveDay1 = "Gulp your way to victory";
    private const string inactiveDay2 = "Find out why all your friends are playing Gulp";
    private const string inactiveDay3 = "We miss you! Come back and Gulp with us";
    private const string inactiveDay4 = "Gulp is so addicting and fun!";
    private const string inactiveDay5 = "Eat, run, battle. Play Gulp Today";
    private const string inactiveDay6 = "You're missing all the fun! Play Gulp Now";
    private const string inactiveDay7 = "Your friends rated this game 5 Stars! Come try it too!";

    private const string playedDay1 = "Wow You're a superstar Gulper! Come back and play more";
    private const string playedDay2 = "You think you are an all star Gulper? Find out your friends score";
    private const string playedDay3 = "New things to gulp down, come back and play";
    private const string playedDay4 = "Gulp Gulp Gulp your way to new fun";
    private const string playedDay5 = "New high score! Can you beat it?";
    private const string playedDay6 = "Your friends are out Gulping you. Come show them who's boss";
    private const string playedDay7 = "New buildings, cars and people to Gulp on";

	DateTime m_NextNotificationTime
    {
        get
        {
            // When the saved string is empty, the current UTC time is stored and returned, so
            // later reads parse that value. Round-tripping through ToString keeps only the
            // precision that format carries.
            string nextNotString = SaveManager.instance.GetNextNotificationTime();
            if (nextNotString.Equals(""))
            {
                SaveManager.instance.SetNextNotificationTime(DateTime.UtcNow.ToString());
                return DateTime.Parse(DateTime.UtcNow.ToString());
            }
            else
            {
                return DateTime.Parse(nextNotString);
            }
        }

        set
        {
            SaveManager.instance.SetNextNotificationTime(m_NextNotTime);
        }
    }

    string m_NextNotTime = "nextNotTime";


	// Use this for initialization
	void Start ()
    {
        CheckNotificationClicked();
        RegisterNotifications();
	}
    
    public void RegisterNotifications()
    {
        // Each launch clears all pending notifications first, so restarting the app replaces the
        // week of messages instead of piling up duplicates. A saved session count above zero picks
        // RegisterNotificationsForActiveUsers, which queues the inactiveDay texts; zero picks the
        // other method with the playedDay texts.
        if(SaveManager.instance.GetSessionCount() > 0)
        {
            AndroidNotificationCenter.CancelAllNotifications();
            RegisterNotificationsForActiveUsers();
        }
        else
        {
            AndroidNotificationCenter.CancelAllNotifications();
            RegisterNotificationsForInactiveUsers();
        }

    }

    void RegisterNotificationsForInactiveUsers()
    {
        Debug.Log("Registering notifications for Inactive users");
        AndroidNotificationChannel notificationChannelTest = new AndroidNotificationChannel()
        {
            Id = "1",
            Name = "Notification",
            Importance = Importance.High,
            Description = "Gulp Notification",
            CanShowBadge = false,
        };
        // The channel is registered before any SetNotification call because every notification
        // below is sent to channel "1".
        AndroidNotificationCenter.RegisterNotificationChannel(notificationChannelTest);
        // Fire times use local time, so with registration at 20:00 the messages arrive at 20:00 on
        // each of the next seven days.
        SetNotification("1", "Gulp", playedDay1, DateTime.Now.AddDays(1));
        SetNotification("1", "Gulp", playedDay2, DateTime.Now.AddDays(2));
        SetNotification("1", "Gulp", playedDay3, DateTime.Now.AddDays(3));
        SetNotification("1", "Gulp", playedDay4, DateTime.Now.AddDays(4));
        SetNotification("1", "Gulp", playedDay5, DateTime.Now.AddDays(5));
        SetNotification("1", "Gulp", playedDay6, DateTime.Now.AddDays(6));
        SetNotification("1", "Gulp", playedDay7, DateTime.Now.AddDays(7));
    }

    void RegisterNotificationsForActiveUsers()
    {
        Debug.Log("Registering notifications for Active users");
        AndroidNotificationChannel notificationChannelTest = new AndroidNotificationChannel()
        {
            Id = "1",
            Name = "Notification",
            Importance = Importance.High,
            Description = "Gulp Notification",
            CanShowBadge = false,
        };
        AndroidNotificationCenter.RegisterNotificationChannel(notificationChannelTest);
        SetNotification("1", "Gulp", inactiveDay1, DateTime.Now.AddDays(1));
        SetNotification("1", "Gulp", inactiveDay2, DateTime.Now.AddDays(2));
        SetNotification("1", "Gulp", inactiveDay3, DateTime.Now.AddDays(3));
        SetNotification("1", "Gulp", inactiveDay4, DateTime.Now.AddDays(4));
        SetNotification("1", "Gulp", inactiveDay5, DateTime.Now.AddDays(5));
        SetNotification("1", "Gulp", inactiveDay6, DateTime.Now.AddDays(6));
        SetNotification("1", "Gulp", inactiveDay7, DateTime.Now.AddDays(7));
    }

    void SetNotification(string channelID, string notificationTitle, string notificationText, DateTime displayTime)
    {
        var notification = new AndroidNotification();
        notification.Title = notificationTitle;
        notification.Text = notificationText;
        // FireTime decides when Android shows it; SendNotification below only schedules it.
        notification.FireTime = displayTime;
        notification.LargeIcon = "icon_0"; //im app icon
        notification.SmallIcon = "icon_1"; //stattussleiste icon

        AndroidNotificationCenter.SendNotification(notification, channelID);
    }

    void CheckNotificationClicked()
    {
        // A non-null intent means the app was launched or resumed by tapping a notification; this
        // is reported through AmplitudeManager once per Start.
        if(AndroidNotificationCenter.GetLastNotificationIntent() != null)
        {
            AmplitudeManager.instance.LogEvent("Android Notification Tapped");
            Debug.Log("Notification Manager: Android Notification Tapped");
        }

        // This handler fires for notifications that arrive while the app is running and only logs
        // their details.
        AndroidNotificationCenter.OnNotificationReceived += notification =>
        {
            Debug.Log("Notification received : " + notification.Id + "\n" +
            "\n Notification received: " +
            "\n .Title: " + notification.Notification.Title +
            "\n .Body: " + notification.Notification.Text +
            "\n .Channel: " + notification.Channel);

        };
    }
}
