using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes the game's analytics events on to the Amplitude SDK.
/// </summary>
public class AmplitudeManager : MonoBehaviour
{
    public static AmplitudeManager instance;

    private void Awake()
    {
        instance = this;
    }

    public void LogEvent(string eventName)
    {
        Amplitude.Instance.logEvent(eventName);
    }

    /// <summary>
    /// Sends the event with one property, e.g. ("kills per game", "Kill Count", 3).
    /// </summary>
    public void LogEvent(string eventName, string property, object value)
    {
        Amplitude.Instance.logEvent(eventName, new Dictionary<string, object> { { property, value } });
    }
}
