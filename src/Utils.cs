using UnityEngine;

public class Utils : MonoBehaviour
{
    public static Utils instance;

    // Store pages of the game; the package id is a placeholder.
    public static string StorePageURL = "https://play.google.com/store/apps/details?id=com.example.arenagame";
    public static string StorePageURLRate = "market://details?id=com.example.arenagame";

    public AdManager.IncentivizedAdType CurrentRewardedMode;

    void Awake()
    {
        instance = this;
    }

    public void OpenFacebookPage()
    {
        Application.OpenURL("https://www.facebook.com/YOUR_FACEBOOK_PAGE/");
    }
}
