// Stand-in for the web view plugin's WebViewObject (a renderer; not on this machine)
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Draws no page: it keeps what it was asked to show and calls the callbacks a page load would.
/// </summary>
public class WebViewObject : MonoBehaviour
{
    Action<string> onError;
    Action<string> onLoaded;
    Action<string> onStarted;

    // Readable by the host and tests.
    public string Url { get; private set; }

    // The JS-call callback, the user agent and the plugin options have no use without a page.
    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> httpErr = null, Action<string> ld = null, bool enableWKWebView = false, Action<string> started = null)
    {
        onError = err;
        onLoaded = ld;
        onStarted = started;
    }

    // Nothing is drawn, so where and whether it shows is not kept.
    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
    }

    public void LoadURL(string url)
    {
        Url = url;
        Debug.Log("WebView loading " + url);
        if (onStarted != null)
        {
            onStarted(url);
        }

        // A local page that is not there fails to load, as it would in a real view.
        if (url.StartsWith("file://") && !File.Exists(Uri.UnescapeDataString(url.Substring(7))))
        {
            if (onError != null)
            {
                onError("page not found: " + url);
            }
            return;
        }

        if (onLoaded != null)
        {
            onLoaded(url);
        }
    }

    public void EvaluateJS(string js)
    {
        Debug.Log("WebView EvaluateJS: " + js);
    }
}
