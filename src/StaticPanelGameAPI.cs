/*
 * Builds the "more games" panel from a list fetched from a web API at most once per calendar day,
 * and otherwise from the copy saved in PlayerPrefs. Start picks the path with CheckDate. The
 * StartToCallApi coroutine parses the reply into StaticDetails, leaves out this app's own entry
 * and saves the list. It then asks StaticMoreGameController to download data and shows the panel.
 * Awake sets the static Instance, so other scripts can reach AppDetails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StaticPanelGameAPI : MonoBehaviour
{
    public List<StaticDetails> AppDetails;
    public static StaticPanelGameAPI Instance; 
    public GameObject MoreGameStaticanel;
    private string[] data;
    private bool InternetConnection;
     
    string url = string.Empty; 
    string device = "android";

	void Awake () {
        Instance = this; 
    }

	void Start () {
        device = "android";
        url = "http://moregames.example/GameDevelopment/MoreGameApi/gameapi.php?game=com.examplestudio.vr.soccer.header&device=" + device;
        // If the day changed, fetch; otherwise reuse the saved list, or fetch anyway if nothing
        // has been saved yet.
        if (CheckDate())
        {
            StartCoroutine("StartToCallApi");
        }
        else
        {
            // save list
            if (PlayerPrefs.HasKey("MoreGameListStatic"))
            {  
                AppDetails = Prefs.LoadJson<List<StaticDetails>>("MoreGameListStatic");
                StaticMoreGameController.instance.DownloadData();
                MoreGameStaticanel.SetActive(true);
            }
            else
                StartCoroutine("StartToCallApi");
        } 
	}

    private IEnumerator StartToCallApi()
    {
        WWW www = new WWW(url);

        yield return www;

        // An empty or null error counts as success.
        if (www.error == string.Empty || www.error == null)
        {
            if (www.isDone)
            {
                Debug.Log("WEB service");
                // Records are separated by '#' and fields by '|' in the order name, store link,
                // image link. A record with fewer than three fields is skipped.
                data = www.text.Split('#');
                AppDetails = new List<StaticDetails>();
                // No counts only the records that are kept, so skipped records leave no gaps in
                // the numbering.
                int count = 0;
                foreach (var item in data)
                {
                    var InnerData = item.Split('|');
                    if (InnerData.Length >= 3 && !IsSelfAndroid(InnerData[1].Trim()))
                    {
                        StaticDetails obj = new StaticDetails(count, InnerData[0].Trim(), InnerData[1].Trim(), InnerData[2].Trim());
                        AppDetails.Add(obj);
                        count++;
                    }
                }
                // The saved list is the same one used on same-day launches and on a failed fetch.
                Prefs.SaveJson<List<StaticDetails>>("MoreGameListStatic", AppDetails); 
                //Create Panel
                StaticMoreGameController.instance.DownloadData();
                MoreGameStaticanel.SetActive(true);
            }  
        }
        else if (PlayerPrefs.HasKey("MoreGameListStatic"))
        {
            // A failed fetch shows the saved list.
            AppDetails = Prefs.LoadJson<List<StaticDetails>>("MoreGameListStatic");
            StaticMoreGameController.instance.DownloadData();
            MoreGameStaticanel.SetActive(true);
        }
        else
        {
            MoreGameStaticanel.SetActive(false); 
        }
        www.Dispose();
    }
    /// <summary>
    /// Only the day of the month is stored, so any launch on a day that differs from the stored one
    /// triggers a fetch. With no key, the default of yesterday's day makes the first run return
    /// true.
    /// </summary>
    private bool CheckDate()
    {
        if (PlayerPrefs.GetInt("KidsDate", System.DateTime.Today.Date.Day - 1) != System.DateTime.Today.Date.Day)
        {
            PlayerPrefs.SetInt("KidsDate", System.DateTime.Today.Date.Day);
            return true;
        }
        return false;
    }
    bool IsSelfAndroid(string link)
    {
        // Takes the text between the first and second '='. For "...details?id=com.a.b" that is
        // "com.a.b", which is compared with this app's bundle identifier.
        var Linkcut = link.Split('=')[1];
        if (Linkcut == Application.bundleIdentifier)
        {
            return true;
        }
        return false;
    }
    bool IsSelfIOS(string link)
    {
        if ("https://itunes.apple.com/us/app/idXXXXXXXXX" == link)
        {
            return true;
        }
        return false;
    }
}

/// <summary>
/// Marked serializable so the list can be written as JSON for PlayerPrefs.
/// </summary>
[System.Serializable]
public class StaticDetails
{
    public int No;
    public string Name;
    public string PackageName;
    public string imageLink;

    public StaticDetails(int _no, string _name, string _packagename, string _imageLink)
    {
        No = _no;
        Name = _name;
        PackageName = _packagename;
        imageLink = _imageLink;
    }
}
