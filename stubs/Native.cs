// Stand-in for the device's native bridge (Native), written for this project's callers only: answers from settings and records each call.
using System.Collections.Generic;
using UnityEngine;

public static class Native
{
    // Settings the host part sets.
    public static bool NetworkConnected = true;
    public static readonly HashSet<string> InstalledPackages = new HashSet<string>();
    public static bool GooglePlusConnected;

    // What the game asked for.
    public static readonly List<(string Title, string Message, string Button)> Shown = new List<(string, string, string)>();
    public static readonly List<string> Opened = new List<string>();
    public static readonly List<string> WhatsAppOpened = new List<string>();
    /// <summary>Service is "facebook" (Message = description) or "googleplus" (the link fields null).</summary>
    public static readonly List<(string Service, string Message, string LinkUrl, string LinkName, string PictureUrl)> Posts =
        new List<(string, string, string, string, string)>();
    public static readonly List<string> TrackedPages = new List<string>();
    public static readonly List<string> SnsTrackedPages = new List<string>();
    public static bool AdsEnabled = true;
    public static bool QuitRequested;
    public static int SignInRequested;

    public static void Reset()
    {
        NetworkConnected = true; InstalledPackages.Clear(); GooglePlusConnected = false;
        Shown.Clear(); Opened.Clear(); WhatsAppOpened.Clear(); Posts.Clear(); TrackedPages.Clear(); SnsTrackedPages.Clear();
        AdsEnabled = true; QuitRequested = false; SignInRequested = 0;
    }

    public static void applicationQuit() { QuitRequested = true; Debug.Log("Native.applicationQuit"); }

    public static bool checkInstallPackage(string packageName)
    {
        bool installed = InstalledPackages.Contains(packageName);
        Debug.Log("Native.checkInstallPackage " + packageName + " " + installed);
        return installed;
    }

    public static void enableAds(bool enable) { AdsEnabled = enable; Debug.Log("Native.enableAds " + enable); }

    public static bool isConnectedGooglePlus() { Debug.Log("Native.isConnectedGooglePlus " + GooglePlusConnected); return GooglePlusConnected; }

    public static bool IsConnectedNetwork() { Debug.Log("Native.IsConnectedNetwork " + NetworkConnected); return NetworkConnected; }

    public static void OpenURL(string url) { Opened.Add(url); Debug.Log("Native.OpenURL " + url); }

    public static void OpenWhatsAppURL(string url) { WhatsAppOpened.Add(url); Debug.Log("Native.OpenWhatsAppURL " + url); }

    public static void postFacebook(string linkUrl, string linkName, string description, string pictureUrl)
    {
        Posts.Add(("facebook", description, linkUrl, linkName, pictureUrl));
        Debug.Log("Native.postFacebook " + linkUrl + " " + linkName + " " + description + " " + pictureUrl);
    }

    public static void postGooglePlus(string message) { Posts.Add(("googleplus", message, null, null, null)); Debug.Log("Native.postGooglePlus " + message); }

    public static void ShowMessage(string title, string message, string buttonCaption)
    {
        Shown.Add((title, message, buttonCaption));
        Debug.Log("Native.ShowMessage " + title + " / " + message + " / " + buttonCaption);
    }

    public static void signInGooglePlus() { SignInRequested++; Debug.Log("Native.signInGooglePlus"); }

    public static void SNSTrackPageView(string page) { SnsTrackedPages.Add(page); Debug.Log("Native.SNSTrackPageView " + page); }

    public static void TrackPageView(string page) { TrackedPages.Add(page); Debug.Log("Native.TrackPageView " + page); }
}
