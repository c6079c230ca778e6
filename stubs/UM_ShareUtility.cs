// Stand-in for the Ultimate Mobile share utility (UM_ShareUtility: the phone's share sheet). Not the
// plug-in; a plain stand-in that prints what would be shared.
using UnityEngine;

public static class UM_ShareUtility
{
    public static void FacebookShare(string text, Texture2D texture = null)
    {
        Share("Facebook", text, texture);
    }

    public static void TwitterShare(string text, Texture2D texture = null)
    {
        Share("Twitter", text, texture);
    }

    static void Share(string network, string text, Texture2D texture)
    {
        string image = texture != null ? " [image " + texture.width + "x" + texture.height + "]" : string.Empty;
        Debug.Log("Share (" + network + "): " + text + image);
    }
}
