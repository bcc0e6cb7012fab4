/*
 * Builds and drives the More Games panel. MoreGameApi calls DownloadData once its list is ready,
 * and each entry gets a prefab child under parent. A DownloadImage coroutine then fills that
 * child's icon, title and MoreGameButtonClick target, and saves the icon as a PNG in DataPath. The
 * panel opens either from click in non-kids builds or after the player holds the button. Holding
 * runs through the pointer handlers, startCounting and SetHintForParentButton, which share count,
 * cr and UserIsInPress.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

public class MoreGameDataController : MonoBehaviour
{


    public GameObject MoreGamePanel;
    public GameObject GamePrefab;
    public GameObject parent;
    public string DataPath;
    public bool isKidsGame;
    bool isClicked;
    /// <summary>
    /// Seconds left in the hold countdown shown in tips; it is reset to 3 after a release.
    /// </summary>
    int count = 3;
    public static MoreGameDataController instance;
    public Text Versioncode;
    public AudioSource ClickSound;
    IEnumerator crforText;
    bool isCrForTextRunning;
    IEnumerator cr;
    public bool UserIsInPress;
    public Text tips;

    Sprite imgSprite;
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        DataPath = Application.persistentDataPath + "/MoreGame/";

        System.IO.Directory.CreateDirectory(DataPath);

        Versioncode.text = "Version - " + Application.version;

        // Needs MoreGameApi.Awake to have run so Instance is set. The text sits two children below
        // the button.
        tips = MoreGameApi.Instance.MoreGameButton.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Text>();
    }

    public void click()
    {
        if (!isKidsGame)
        {
            MoreGamePanel.SetActive(true);
        }
    }


    IEnumerator SetHintForParentButton()
    {
        isCrForTextRunning = true;
        MoreGameApi.Instance.MoreGameButton.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        // If a new press comes within the second, the hint stays visible and the countdown value
        // is kept.
        if (UserIsInPress == false)
        {
            MoreGameApi.Instance.MoreGameButton.transform.GetChild(0).gameObject.SetActive(false);
            count = 3;
            tips.text = "Please Hold on till 3 Second";

        }
        isCrForTextRunning = false;
    }
    public void OnPointerDown()
    {
        ClickSound.Play();
        UserIsInPress = true;       
        // cr always holds the newest countdown step, so OnPointerUp stops whichever one is
        // pending.
        cr = startCounting();
        StartCoroutine(cr);
    }

    public void OnPointerUp()
    {
        ClickSound.Play();
        UserIsInPress = false;
        StopCoroutine(cr);
        StartCoroutine("SetHintForParentButton");
    }

    IEnumerator startCounting()
    {
        StartCoroutine("SetHintForParentButton");
        yield return new WaitForSeconds(1f);

        // Starting from 3, ticks bring count to 2, 1 and 0, and the fourth tick opens the panel,
        // so the player holds for about four seconds. Each step starts the next by reassigning cr
        // instead of looping.
        if (count > 0)
        {
            count--;
            tips.text = "Please Hold on till " + count + " Second..";
            ClickSound.Play();
            cr = startCounting();
            StartCoroutine(cr);

        }
        else
        {
            
            // Set to 4 rather than 3. A release resets it to 3 in SetHintForParentButton once the
            // hint hides.
            count = 4;
            MoreGameApi.Instance.MoreGameButton.transform.GetChild(0).gameObject.SetActive(false);
            MoreGamePanel.SetActive(true);
        }
       
    }


    public void DownloadData()
    {
        if (MoreGameApi.Instance.AppDetails.Count != 0)
        {
            
          // Children are built only when the child count differs from the list size; for example,
          // 5 entries and 5 existing children do nothing. New children are appended, so child
          // indexes match No only when parent starts empty.
          if (parent.transform.childCount != MoreGameApi.Instance.AppDetails.Count)
            {
                for (int i = 0; i < MoreGameApi.Instance.AppDetails.Count; i++)
                {
                    GameObject go = Instantiate(GamePrefab);
                    go.transform.SetParent(parent.transform);
                    go.transform.localScale = Vector3.one;
                    string[] link = { MoreGameApi.Instance.AppDetails[i].imageLink, MoreGameApi.Instance.AppDetails[i].No.ToString(), MoreGameApi.Instance.AppDetails[i].Name,MoreGameApi.Instance.AppDetails[i].PackageName };
                    StartCoroutine("DownloadImage", link);
                }
            }
            
        }
    }

    IEnumerator DownloadImage(string[] link)
    {
        
        WWW www = new WWW(link[0]);
        yield return www;
        Texture2D mTex = www.texture;
        if (mTex != null)
        {
            // The sprite is cut from a fixed 300 by 300 rect of the downloaded texture.
            imgSprite = Sprite.Create(mTex, new Rect(0, 0, 300, 300), new Vector2(150, 150));
            byte[] bytes = mTex.EncodeToPNG();
            string path = System.IO.Path.Combine(DataPath, int.Parse(link[1]) + ".png");
            System.IO.File.WriteAllBytes(path, bytes);

        }
        www.Dispose();
        // link[1] is the entry's No, which serves both as the PNG file name and as the index of
        // the child created for it in DownloadData.
        parent.transform.GetChild(int.Parse(link[1])).GetChild(0).gameObject.GetComponent<Image>().sprite = imgSprite;
        parent.transform.GetChild(int.Parse(link[1])).GetChild(1).gameObject.GetComponent<Text>().text = link[2];
        parent.transform.GetChild(int.Parse(link[1])).gameObject.GetComponent<MoreGameButtonClick>().PackageName = link[3] + "~" + link[2];
    }

	#region public buttons accessed...
	public void Button_Rate()
    {
        ClickSound.Play();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.zalberen.vr.soccer.header");
    }

    public void Button_Native_Share()
    {
        ClickSound.Play();
        // Shares this game's store link through a send intent, each Java reference released after.
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.SEND");
        intent.Call<AndroidJavaObject>("setType", "text/plain").Dispose();
        intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", "https://play.google.com/store/apps/details?id=com.zalberen.vr.soccer.header").Dispose();
        currentActivity.Call("startActivity", intent);
        unity.Dispose();
        currentActivity.Dispose();
        intent.Dispose();
    }

    public void Close()
    {
        MoreGamePanel.SetActive(false);
    }
	#endregion

	public void rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.zalberen.vr.soccer.header");
    }
}
