/*
 * Shows one entry of GameModes at a time and steps through them with wraparound, passing each new
 * index to GameManager.setGameMode. Start restores the index saved under the "Game Mode" pref,
 * which replaces the zero set in Awake. Every step hides the entry at currGameMode before showing
 * the next one, so currGameMode has to keep naming the visible entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameModeSelection : MonoBehaviour {

    public List<GameObject> GameModes;
    int currGameMode;

    void Awake()
    {
        currGameMode = 0;
    }

    // Use this for initialization
    void Start () {
        currGameMode = PlayerPrefs.GetInt("Game Mode");
        GameModes[PlayerPrefs.GetInt("Game Mode")].SetActive(true);
        if (PlayerPrefs.GetInt("Team Mode Unlocked") == 1)
        {
            // Stepping forward and then back returns to the saved index, for example 1 to 0 to 1
            // with two modes. Along the way GameManager is told the index, which Start does not do
            // otherwise.
            getNextGameMode();
            getPrevGameMode();
        }
            
    }
    public void getNextGameMode() {
        GameModes[currGameMode].SetActive(false);
        // With three entries, index 2 wraps to 0.
        if (currGameMode == GameModes.Count - 1)
            currGameMode = 0;
        else
            currGameMode++;
        GameModes[currGameMode].SetActive(true);
        GameManager.Instance.setGameMode(currGameMode);
    }
    public void getPrevGameMode()
    {
        GameModes[currGameMode].SetActive(false);
        // Index 0 wraps to Count - 1, for example 2 with three entries.
        if (currGameMode == 0)
            currGameMode = GameModes.Count - 1;
        else
            currGameMode--;
        GameModes[currGameMode].SetActive(true);
        GameManager.Instance.setGameMode(currGameMode);
    }

    /// <summary>
    /// Hides the current entry and shows entry 0.
    /// </summary>
    public void setToZero()
    {
        GameModes[currGameMode].SetActive(false);
        currGameMode = 0;
        GameModes[0].SetActive(true);
        GameManager.Instance.setGameMode(0);
    }

    // Update is called once per frame
    void Update () {

    }
}
