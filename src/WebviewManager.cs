/*
 * Runs a persistent singleton that shows subscription web pages for named placements and polls a
 * server for the user's subscription state. On start, the region comes either from the inspector
 * or from getCountryCode. A single subscription check then follows 2.5 s later. LoadWebview or
 * LaunchWebView start the WebView coroutine, which the loading field guards so only one runs at a
 * time. That coroutine resolves the placement's URL, shows the background, delays the close button
 * and opens the page. CloseWebview and a positive subscription result both tear the page down. The
 * onCloseWebView callback fires once, and its subscribers are then cleared.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WebviewManager : MonoBehaviour {

    public static WebviewManager instance;

    public delegate void OnCloseWebView(string placementName);
    /// <summary>
    /// Subscribers are removed after each firing, so callers must subscribe again for every page
    /// they open.
    /// </summary>
    public event OnCloseWebView onCloseWebView;

    public enum Region { NONE, PT, GR, CA }
    public Region currentRegion;
    public CustomAdRegion currentAdRegion;
    public List<CustomAdRegion> customAdRegionList = new List<CustomAdRegion>();

    public GetCountryCode getCountryCode;

    public string checkURL = "";
    public float closeButtonDelay = 7.5f;
    public GameObject webviewBackground;
    public Button closeButton;
    public RectTransform closeButtonBack;

    public bool overrideRegionCheck;
    public bool debugRegionCheck = false;

    /// <summary>
    /// Looked up lazily by ScaleButton.
    /// </summary>
    RectTransform closeButtonRectTrans;
    string currentPlacementName = "";

    WebViewObject webViewObject;
    Coroutine loading, checking;

    private void Awake () {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            // With the override, the region set in the inspector is used and its first matching
            // entry becomes the ad region.
            if (overrideRegionCheck)
            {
                for (int i = 0; i < customAdRegionList.Count; i++)
                {
                    if (customAdRegionList[i].region == currentRegion)
                    {
                        currentAdRegion = customAdRegionList[i];
                        break;
                    }
                }
                                
                Invoke("GetInfoOnce", 2.5f);
            }
            else
            {
                StartCoroutine(AssignRegion());
            }
        }
        else
        {
            // A later copy, for example from reloading the starting scene, destroys itself so the
            // first instance stays the only one.
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // CloseWebview ignores this until the close button is shown, so the key cannot skip
            // the delay.
            CloseWebview();
        }
    }

    IEnumerator AssignRegion()
    {
        getCountryCode.GetCountry();

        // Polls once per frame until the country lookup reports it has finished.
        while (!getCountryCode.checkedCountry)
        {
            yield return null;
        }

        if(getCountryCode.countryCode == "None")
        {
            currentRegion = Region.NONE;
        }
        else
        {
            // There is no break here, so the last entry with a matching country code wins. With no
            // match, currentRegion keeps its inspector value.
            for (int i = 0; i < customAdRegionList.Count; i++)
            {
                if (customAdRegionList[i].countryCode == getCountryCode.countryCode)
                {
                    Debug.Log("Region: " + getCountryCode.countryCode);
                    currentRegion = customAdRegionList[i].region;
                    currentAdRegion = customAdRegionList[i];
                }
            }
        }

        Invoke("GetInfoOnce", 2.5f);
    }
    
    IEnumerator WebView(string placementName)
    {
        // One frame first, so the caller has stored this coroutine in loading before it is cleared.
        yield return null;
        CustomAdRegion.CustomAd customAds = new CustomAdRegion.CustomAd();
        string customURL = "";

        for(int i = 0; i < currentAdRegion.adList.Count; i++)
        {
            if (currentAdRegion.adList[i].placementName == placementName)
            {
                customAds = currentAdRegion.adList[i];
                break;
            }
        }

        // An empty url means the placement was not usable. The close callback still fires so a
        // waiting caller can move on, and loading is cleared so later calls can start a new load.
        if (customAds.url == "")
        {
            Debug.LogError("Webview: Incorrect placement name provided");
            CancelInvoke("GetInfo");

            if(onCloseWebView != null)
            {
                onCloseWebView(placementName);
                onCloseWebView = null;
            }

            webviewBackground.SetActive(false);
            loading = null;
            yield break;
        }

        if (!debugRegionCheck)
        {
            // The user id is appended only when debugRegionCheck is off.
            customURL = customAds.url + "?customUserId=" + SaveManager.instance.GetUserID();
        }
        else
        {
            customURL = customAds.url;
        }

        Debug.Log("Starting webview for url: " + customURL);

        closeButton.gameObject.SetActive(false);
        webviewBackground.SetActive(true);

        // Hiding the button and enabling it after closeButtonDelay also blocks CloseWebview until
        // then, since CloseWebview checks the button.
        Invoke("EnableWebviewCloseButton", closeButtonDelay);

        currentPlacementName = placementName;

        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        webViewObject.Init((msg) => {
            Debug.Log(string.Format("CallFromJS[{0}]", msg));
        },
        false, "",
        (msg) => {
            Debug.Log(string.Format("CallOnError[{0}]", msg));
        },
        null,
        (msg) =>
        {
            Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
            // Sends the user agent back through the JS callback above, where it is logged.
            webViewObject.EvaluateJS("Unity.call('ua=' + navigator.userAgent)");
        },
        true,
        (msg) => {
            Debug.Log(string.Format("CallOnStarted[{0}]", msg));
        });

        // The top margin leaves a strip of Screen.height / 14 uncovered, for example 137 px on a
        // 1920 px screen.
        webViewObject.SetMargins(0, Screen.height / 14, 0, 0);
        webViewObject.SetVisibility(true);

        if (customURL.StartsWith("http"))
        {
            webViewObject.LoadURL(customURL.Replace(" ", "%20"));
        }
        else
        {
            var exts = new string[]{
            ".jpg", ".js", ".html"  // should be last
        };
            foreach (var ext in exts)
            {
                var url = customURL.Replace(".html", ext);
                var src = Path.Combine(Application.streamingAssetsPath, url);
                var dst = Path.Combine(Application.persistentDataPath, url);
                byte[] result = null;
                // A path containing "://" cannot be read with File and is fetched as a request
                // instead.
                if (src.Contains("://"))
                {  // for Android
                    var www = new WWW(src);
                    yield return www;
                    result = www.bytes;
                }
                else
                {
                    result = File.ReadAllBytes(src);
                }
                File.WriteAllBytes(dst, result);
                if (ext == ".html")
                {
                    webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
                    break;
                }
            }
        }
        // Cleared only after loading finishes, so a second request made while loading is dropped,
        // not queued.
        loading = null;
    }

    void EnableWebviewCloseButton()
    {
        closeButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns false only when there is no region. It returns true even when a load was already
    /// running and this request was ignored.
    /// </summary>
    public bool LoadWebview(string placementName)
    {
        if (currentRegion == Region.NONE)
        {
            Debug.Log("No Region");
            return false;
        }
        else
        {
            if(loading == null)
            {
                loading = StartCoroutine(WebView(placementName));
            }
        }

        return true;
    }

    /// <summary>
    /// Only makes the existing view visible again. It needs a WebView run to have created
    /// webViewObject first.
    /// </summary>
    public void LaunchWebView()
    {
        webViewObject.SetVisibility(true);
    }

    public void LaunchWebView( string placementName)
    {
        if (currentRegion == Region.NONE)
        {
            Debug.Log("No Region");
            return;
        }

        if (loading == null)
        {
            loading = StartCoroutine(WebView(placementName));
        }
    }

    public void CloseWebview()
    {
        if (!closeButton.IsActive()) return;

        if (webViewObject.gameObject != null)
        {
            Destroy(webViewObject.gameObject);
            CancelInvoke("GetInfo");

            if (onCloseWebView != null)
            {
                onCloseWebView(currentPlacementName);
                onCloseWebView = null;
            }

            webviewBackground.SetActive(false);
        }
    }
    
    void ScaleButton()
    {
        // Screen.height / 10 uses integer division before scaling: 1920 gives 192, then 28.8.
        float scaleSize = (Screen.height / 10) * 0.15f;
        if (closeButtonRectTrans == null) { closeButtonRectTrans = closeButton.GetComponent<RectTransform>(); }
        closeButtonRectTrans.sizeDelta = new Vector2(scaleSize, scaleSize);
        closeButtonBack.sizeDelta = new Vector2(scaleSize, scaleSize);
    }

    /// <summary>
    /// Starts a check if none is in flight, then reschedules itself every 10 s. It stops only
    /// through CancelInvoke("GetInfo"), which closing or a positive result perform.
    /// </summary>
    public void GetInfo()
    {
        if(checking == null)
        {
            checking = StartCoroutine(GetRequest(checkURL + "?username=" + SaveManager.instance.GetUserID()));
        }

        Invoke("GetInfo", 10);
    }

    public void GetInfoOnce()
    {
        if (checking == null)
        {
            checking = StartCoroutine(GetRequest(checkURL + "?username=" + SaveManager.instance.GetUserID()));
        }
    }

    IEnumerator GetRequest(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // The last path segment, query included, serves only as a label in the logs.
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            // Only network errors are held back here. Any other response, HTTP error pages
            // included, reaches ParseResult.
            if (webRequest.isNetworkError)
            {
                Debug.Log(pages[page] + ": Error: " + webRequest.error);
            }
            else
            {
                Debug.Log(pages[page] + ":\nReceived: " + webRequest.downloadHandler.text);
                ParseResult(webRequest.downloadHandler.text);
            }
        }

        // Cleared after the request is disposed, so the next GetInfo or GetInfoOnce can start a
        // new check.
        checking = null;
    }

    void ParseResult(string result)
    {
        if (!result.Contains("isSubscribed"))
        {
            Debug.Log("Not subscribed :(");
            return;
        }

        // The offset 14 skips the 12 letters of isSubscribed plus two more characters. For
        // {"isSubscribed":true}, that is the closing quote and colon, so start lands on the 't'.
        // The next four characters are then tested for "true".
        int start = result.IndexOf("isSubscribed") + 14;
        if (result.Substring(start, 4).Contains("true")) //If the user is subscribed
        {
            Debug.Log("Subscribed :D");
            // Polling stops before closing, then the subscription is saved and reported with the
            // current placement and country code.
            CancelInvoke("GetInfo");
            CloseWebview();

            SaveManager.instance.UserSubscribed();

            AppsFlyerManager.instance.TrackWebviewContent(currentPlacementName, getCountryCode.countryCode);
        }
        else
        {
            Debug.Log("Not subscribed :(");
        }
    }
}
