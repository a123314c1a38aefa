/*
 * Fetches a JSON reply from url and copies the two characters after the countryCode key into
 * countryCode. It sets checkedCountry once a reply has been parsed. GetCountry starts the request
 * only when none is running, and the coroutine clears its handle at the end so another can start.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class GetCountryCode : MonoBehaviour
{
    public string url = "http://ip-api.com/json";
    public string countryCode = "None";
    public bool checkedCountry;

    private Coroutine checkingCountry;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void GetCountry()
    {
        if (checkingCountry == null)
        {
            checkingCountry = StartCoroutine(GetRequest());
        }
    }

    IEnumerator GetRequest()
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            string[] pages = url.Split(new char[] { '/' });
            int page = pages.Length - 1;

            // On a network error, countryCode and checkedCountry keep their earlier values.
            if (webRequest.isNetworkError)
            {
                Debug.Log(pages[page] + ": Error: " + webRequest.error);
            }
            else
            {
                ParseResult(webRequest.downloadHandler.text);
            }
        }
        checkingCountry = null;
    }

    private void ParseResult(string result)
    {
        if (!result.Contains("countryCode"))
        {
            countryCode = "None";
        }
        else
        {
            // The 11-character key plus the closing quote, colon and opening quote:
            // "countryCode":"US" yields US.
            int indexOfTag = result.IndexOf("countryCode") + 14;
            countryCode = result.Substring(indexOfTag, 2);
        }

        checkedCountry = true;
    }
}
