// Stand-in for the Mobile Native Popups plug-in (MNP: native preloader spinner). Not the plug-in; a
// plain stand-in that prints what would be shown.
using UnityEngine;

public static class MNP
{
    public static void ShowPreloader(string title, string message)
    {
        Debug.Log("Preloader: " + title + " - " + message);
    }

    public static void HidePreloader()
    {
        Debug.Log("Preloader hidden");
    }
}
