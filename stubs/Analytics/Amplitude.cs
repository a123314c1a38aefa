// Stand-in for the Amplitude analytics SDK (an outside service)
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sends nothing anywhere: logs each event and keeps it in Events for the host and tests.
/// </summary>
public class Amplitude
{
    static Amplitude instance;

    public static Amplitude Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Amplitude();
            }
            return instance;
        }
    }

    public static readonly List<(string name, IDictionary<string, object> properties)> Events =
        new List<(string name, IDictionary<string, object> properties)>();

    public void logEvent(string name)
    {
        logEvent(name, new Dictionary<string, object>());
    }

    public void logEvent(string name, IDictionary<string, object> properties)
    {
        // A copy, so later changes by the caller do not alter what was sent.
        Events.Add((name, new Dictionary<string, object>(properties)));
        Debug.Log("Amplitude event: " + name + " {" + string.Join(", ", properties.Select(p => p.Key + ": " + p.Value)) + "}");
    }
}
