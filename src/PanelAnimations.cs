/*
 * On enable, reveals result panels one after another with a DOTween punch-scale and then picks
 * which exit buttons to show. When Panel3 is assigned it runs the three-panel sequence, and
 * otherwise the two-panel one. Each step waits 0.5 s, so the buttons appear after 1.5 s or 2 s.
 * When GameManager reports both doubleCoinReady and dcRotation, the small exit and the double-coin
 * offer appear. Otherwise only the big exit appears. reset hides everything ahead of the next
 * enable, and closeDoubleCoin switches to the big-exit layout. The particle handlers log
 * GameAnalytics design events and replay their effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GameAnalyticsSDK;

public class PanelAnimations : MonoBehaviour {
    public GameObject Panel1;
    public GameObject Panel2;
    public GameObject Panel3;
    public GameObject Panel4;
    public GameObject BigExit;
    public GameObject SmallExit;
    public GameObject DoubleCoin;
    public ParticleSystem ps;
    public ParticleSystem ps2;

    void OnEnable()
    {
        // If neither Panel3 nor Panel1 is assigned, nothing runs. Panel2 is not checked on the
        // two-panel path.
        if (Panel3 == null)
        {
            if (Panel1 != null)
                StartCoroutine(OpenPanelAnimTwoPanels());
        }
        else
            StartCoroutine(OpenPanelAnimThreePanels());
    }

    public void particleFunc() {
        GameAnalytics.NewDesignEvent("UI_Get_It_Now");
        // Deactivating and then reactivating the object runs its enable sequence again, and this
        // is how the effect is replayed.
        ps.gameObject.SetActive(false);
        ps.gameObject.SetActive(true);
    }

    public void doubleParticleFunc()
    {
        GameAnalytics.NewDesignEvent("UI_Double_Coin");
        ps.gameObject.SetActive(false);
        ps.gameObject.SetActive(true);
        ps2.gameObject.SetActive(false);
        ps2.gameObject.SetActive(true);
    }
    IEnumerator OpenPanelAnimTwoPanels()
    {
        yield return new WaitForSeconds(0.5f);
        Panel1.SetActive(true);
        // The arguments are a punch of 0.2 on each axis, a duration of 0.5 s, a vibrato of 0 and
        // an elasticity of 0.5.
        Panel1.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Panel2.SetActive(true);
        Panel2.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        // This check is read only after the waits, so it uses GameManager's state at the end of
        // the sequence.
        if (GameManager.Instance.doubleCoinReady && GameManager.Instance.dcRotation == true)
        {
            SmallExit.SetActive(true);
            BigExit.SetActive(false);
            DoubleCoin.SetActive(true);
        }
        else
        {
            SmallExit.SetActive(false);
            BigExit.SetActive(true);
            DoubleCoin.SetActive(false);
        }
    }
    IEnumerator OpenPanelAnimThreePanels()
    {
        yield return new WaitForSeconds(0.5f);
        Panel1.SetActive(true);
        Panel1.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Panel2.SetActive(true);
        Panel2.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        // Panel3 is known to be non-null here because OnEnable chose this path on that basis.
        Panel3.SetActive(true);
        Panel3.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f, 0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        if (GameManager.Instance.doubleCoinReady && GameManager.Instance.dcRotation == true)
        {
            SmallExit.SetActive(true);
            BigExit.SetActive(false);
            DoubleCoin.SetActive(true);
        }
        else
        {
            SmallExit.SetActive(false);
            BigExit.SetActive(true);
            DoubleCoin.SetActive(false);
        }
    }

    /// <summary>
    /// Panel4 is touched only here, and it is hidden when assigned.
    /// </summary>
    public void reset()
    {
        Panel1.SetActive(false);
        Panel2.SetActive(false);
        if (Panel3 != null)
            Panel3.SetActive(false);
        if (Panel4 != null)
            Panel4.SetActive(false);
        SmallExit.SetActive(false);
        BigExit.SetActive(false);
        DoubleCoin.SetActive(false);
    }

    /// <summary>
    /// This gives the same layout as the non-double-coin branch of the open sequences.
    /// </summary>
    public void closeDoubleCoin() {
        SmallExit.SetActive(false);
        BigExit.SetActive(true);
        DoubleCoin.SetActive(false);
    }
    // Update is called once per frame
    void Update () {
    }
}
