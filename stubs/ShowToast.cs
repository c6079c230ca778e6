// Stand-in for the Android toast helper (ShowToast: a native short message). Not the helper; a plain
// stand-in that prints the text.
using UnityEngine;

public class ShowToast : MonoBehaviour
{
    public void showToastOnUiThread(string text)
    {
        Debug.Log("Toast: " + text);
    }
}
