/*
 * Checks whether the username in the input field is subscribed and shows the answer in outputText.
 * GetInfo sends a GET request to URL with the escaped name as the username query parameter. The
 * coroutine waits for the reply and logs it, and on success passes the body to ParseResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;


public class CheckSubscription : MonoBehaviour
{
    public string URL = "";
    public InputField inputField;
    public Text outputText;

    public void GetInfo()
    {
        StartCoroutine(GetRequest(URL + "?username=" + UnityWebRequest.EscapeURL(inputField.text)));

    }

    IEnumerator GetRequest(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            string[] pages = uri.Split(new char[] { '/' });
            int page = pages.Length - 1;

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
    }

    private void ParseResult(string result)
    {
        // A reply with no isSubscribed key gets its own message, apart from a key whose value is
        // not true.
        if (!result.Contains("isSubscribed"))
        {
            outputText.text = "Not subscribed :(";
            return;
        }

        // The key is 12 characters, and 14 also skips its closing quote and colon, so in
        // {"isSubscribed":true} the four characters read are "true".
        int indexOfTag = result.IndexOf("isSubscribed") + 14;
        string subscribed = result.Substring(indexOfTag, 4);
        if (subscribed.Contains("true"))
        {
            outputText.text = "Subscribed :D";
        }
        else
        {
            outputText.text = "Not subscribed";
        }

    }
}
