using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes attribution events on to the AppsFlyer SDK.
/// </summary>
public class AppsFlyerManager : MonoBehaviour
{
    public static AppsFlyerManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Records a subscription made through the web view offer, with where it was shown and the
    /// player's country.
    /// </summary>
    public void TrackWebviewContent(string placement, string country)
    {
        AppsFlyer.trackRichEvent("webview_subscription", new Dictionary<string, string>
        {
            { "placement", placement },
            { "country", country }
        });
    }
}
