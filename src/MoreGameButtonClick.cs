/*
 * Opens another game from the More Games grid, launching it through Android's package manager if
 * it is installed and otherwise opening its link.
 */
using UnityEngine;
using System;

public class MoreGameButtonClick : MonoBehaviour
{

    public string PackageName;
    public void OnClick()
    {
        if (PackageName != null)
            OpenGame();
    }


    void OpenGame()
    {
        bool isNotInstalled = false;
        // PackageName has the form 'link~name', as built by DownloadImage, and the part of the
        // link after '=' is taken as the Android package id.
        string link = PackageName.Split('~')[0];

        string Linkcut = link.Split('=')[1];
        Debug.Log(Linkcut);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject launchIntent = null;
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

        try
        {


            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", Linkcut);
        }
        catch (Exception)
        {          
            isNotInstalled = true;
        }

        // getLaunchIntentForPackage returns null when the package is not installed. Both that case
        // and a thrown exception fall back to opening the link.
        if (isNotInstalled || launchIntent == null)
        {
            Application.OpenURL(PackageName.Split('~')[0]);
        }
        else
        {
            currentActivity.Call("startActivity", launchIntent);
        }



        unity.Dispose();
        currentActivity.Dispose();
        packageManager.Dispose();
        if (launchIntent != null)
            launchIntent.Dispose();
    }

}
