/*
 * On enable, decides whether this mode entry is locked and drives the lock icon and GameManager's
 * shared unlock panel to match. An object named "Team Deathmatch" counts as unlocked once the
 * "Team Mode Unlocked" pref is 1. While locked, the unlock button is offered only if "Total Coins"
 * from ZPlayerPrefs is at least 5000. Otherwise the not-enough-coins notice is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMode : MonoBehaviour {
    public bool isLocked;
    public Text Name;
    public Image lockImage;
    // Use this for initialization
    void OnEnable () {
        // This method can clear isLocked but never sets it to true.
        if (gameObject.name == "Team Deathmatch" && PlayerPrefs.GetInt("Team Mode Unlocked") == 1)
            this.isLocked = false;
        if (this.isLocked == true)
        {
            GameManager.Instance.TeamModeUnlockPanel.SetActive(true);
            // With 4999 coins the notice shows and the button hides; with 5000 the button shows.
            if (ZPlayerPrefs.GetInt("Total Coins") < 5000)
            {
                GameManager.Instance.NotEnoughCoins.SetActive(true);
                GameManager.Instance.TeamModeUnlockPanelButton.gameObject.SetActive(false);
                GameManager.Instance.TeamModeUnlockPanelButton.GetComponent<Image>().color = new Color(255, 255, 255, 0.5f);
            }

            else {
                GameManager.Instance.NotEnoughCoins.SetActive(false);
                GameManager.Instance.TeamModeUnlockPanelButton.gameObject.SetActive(true);
                GameManager.Instance.TeamModeUnlockPanelButton.GetComponent<Image>().color = new Color(255, 255, 255, 1f);
            }
                
        lockImage.enabled = true;
        }
        else
            lockImage.enabled = false;
    }

    // Update is called once per frame
    void Update () {
		
	}
}
