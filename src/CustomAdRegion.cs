/*
 * Serializable inspector data that pairs a WebviewManager region and a country code with a list of
 * placement names and their ad URLs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomAdRegion : MonoBehaviour
{
    [System.Serializable]
    public class CustomAd
    {
        public string placementName = "default";
        public string url = "";
    }

    public WebviewManager.Region region;
    public string countryCode = "";

    public List<CustomAd> adList = new List<CustomAd>();
}
