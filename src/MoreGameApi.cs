/*
 * Fetches a list of other games from a web service at most once per calendar day. It parses the
 * list into AppDetails, caches it in PlayerPrefs as JSON and hands it to MoreGameDataController,
 * which builds the panel. Awake sets Instance before any Start runs, and
 * MoreGameDataController.Start depends on that. If the fetch fails, the cached list is used when
 * one exists; otherwise the button is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class MoreGameApi : MonoBehaviour
{

    string url = string.Empty;
    string device = string.Empty;
    string[] data;
    public List<StaticDetails> AppDetails;
    public static MoreGameApi Instance;
    bool InternetConnection;
    public GameObject MoreGameButton;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        device = "android";
        url = "https://gameapi.example/GameDevelopment/MoreGameApi/gameapi.php?game=com.zalberen.vr.soccer.header&device="+device;

        // A new day forces a fresh fetch. On the same day the cached list is reused, and if there
        // is no cache yet the fetch runs anyway.
        if (CheckDate())
        {
            StartCoroutine("StartToCallApi");
        }
        else if (PlayerPrefs.HasKey("MoreGameList"))
        {
            AppDetails = Prefs.LoadJson<List<StaticDetails>>("MoreGameList");
            MoreGameDataController.instance.DownloadData();
            MoreGameButton.SetActive(true);
        }
        else
        {
            StartCoroutine("StartToCallApi");
        }
    }

    IEnumerator StartToCallApi()
    {
       
        WWW www = new WWW(url);
        yield return www;
       
        if (www.error == string.Empty  || www.error == null)
        {
            if (www.isDone)
            {
              
                Debug.Log("WEB service");
                // Records are split on '#' and fields on '|'. A record with fewer than three fields
                // is skipped.
                data = www.text.Split('#');
                AppDetails = new List<StaticDetails>();
                // count numbers only the kept records, starting from 0, so each detail's No equals
                // its index in AppDetails; MoreGameDataController later uses No as a child index
                // in its grid.
                int count = 0;
                foreach (string eachdata in data)
                {
                    string[] InnerData = eachdata.Split('|');
                    // Field 1 holds a store link, and records whose link points at this app's own
                    // bundle identifier are left out.
                    if (InnerData.Length >= 3 && !IsSelfAndroid(InnerData[1].Trim()))
                    {
                        StaticDetails detail = new StaticDetails(count, InnerData[0].Trim(), InnerData[1].Trim(), InnerData[2].Trim());
                        AppDetails.Add(detail);
                        count++;
                    }
                }
               
                Prefs.SaveJson<List<StaticDetails>>("MoreGameList", AppDetails);
                MoreGameDataController.instance.DownloadData();
                MoreGameButton.SetActive(true);
            }
        }
        else if (PlayerPrefs.HasKey("MoreGameList"))
        {
            // A failed fetch shows the cached list.
            AppDetails = Prefs.LoadJson<List<StaticDetails>>("MoreGameList");
            MoreGameDataController.instance.DownloadData();
            MoreGameButton.SetActive(true);
        }
        else
        {
            MoreGameButton.SetActive(false);
        }
        www.Dispose();
    }

	#region For Checking..Data is Download properly...
	bool CheckDate()
    {
        // Only the day of the month is stored and compared. With no saved key the default is
        // yesterday's day number, so the first run returns true. A stored 5 returns false on the
        // 5th, and on the 6th returns true and saves 6.
        if (PlayerPrefs.GetInt("Date", DateTime.Today.Date.Day-1) != DateTime.Today.Date.Day)
        {
            PlayerPrefs.SetInt("Date", System.DateTime.Today.Date.Day);
            return true;
        }
        else
        {
            return false;
        }
    }
	#endregion


	//condtion for not showing same application for more game...
	bool IsSelfAndroid(string link)
    {
        // Takes the text after the first '=', so a link ending in '?id=com.a.b' gives 'com.a.b'. A
        // link with no '=' throws here.
        string Linkcut = link.Split('=')[1];
        if (Linkcut == Application.bundleIdentifier)
        {
            return true;
        }
        return false;
    }
	#region not using
	bool IsSelfIOS(string link)
    {
        if ("https://itunes.apple.com/us/app/idXXXXXXXXX" == link)
        {
            return true;
        }
        return false;
    }
	#endregion
}
