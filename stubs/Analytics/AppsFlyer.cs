// Stand-in for the AppsFlyer attribution SDK (an outside service)
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sends nothing anywhere: logs each event and keeps it in Events for the host and tests.
/// </summary>
public static class AppsFlyer
{
    public static readonly List<(string name, Dictionary<string, string> values)> Events =
        new List<(string name, Dictionary<string, string> values)>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        // A copy, so later changes by the caller do not alter what was sent.
        Events.Add((eventName, new Dictionary<string, string>(eventValues)));
        Debug.Log("AppsFlyer event: " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}
