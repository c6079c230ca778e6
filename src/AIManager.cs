/*
 * Stores each blob's position by its index in pudges, refreshed only when updatePosition is
 * called, and answers the bots' nearest-target queries. requestCloserPudge measures from the
 * asker's live position to those stored positions, so a blob that has not reported lately is
 * judged where it last was. requestClosestPiece instead reads the live positions of active
 * children under three pools of PoolManager.Instance, which must exist by then.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every blob's last reported position and answers the bots' questions: the nearest other
/// blob and the nearest piece. Never answers null; with nothing found it returns the asker.
/// </summary>
public class AIManager : MonoBehaviour
{
    public static AIManager Instance;
    /// <summary>
    /// Parallel to locations by index; locations needs at least as many entries, since
    /// updatePosition never grows it and blobs past its end are skipped.
    /// </summary>
    public List<Transform> pudges;
    public List<Vector3> locations;

    void Awake()
    {
        Instance = this;
    }

    public void updatePosition(Transform pudge)
    {
        int index = pudges.IndexOf(pudge);
        if (index >= 0 && index < locations.Count)
            locations[index] = pudge.position;
    }

    public Transform requestCloserPudge(GameObject asker)
    {
        Vector2 from = asker.transform.position;
        Transform closest = null;
        bool closestActive = false;
        float best = float.MaxValue;
        for (int i = 0; i < pudges.Count && i < locations.Count; i++)
        {
            Transform t = pudges[i];
            if (t == null || t == asker.transform)
                continue;
            // Active blobs win over inactive ones, then the stored distance decides.
            bool active = t.gameObject.activeInHierarchy;
            float distance = Vector2.Distance(from, locations[i]);
            // Example: inactive A at 1, then active B at 5, picks B; active C at 3 then wins, and
            // a later active blob at exactly 3 does not, since only a smaller distance replaces.
            if (closest == null || (active && !closestActive) || (active == closestActive && distance < best))
            {
                closest = t;
                closestActive = active;
                best = distance;
            }
        }
        return closest != null ? closest : asker.transform;
    }

    public Transform requestClosestPiece(GameObject asker)
    {
        Vector2 from = asker.transform.position;
        Transform closest = asker.transform;
        float best = float.MaxValue;
        List<PoolManager.Pool> pools = PoolManager.Instance.pools;
        for (int p = 0; p < pools.Count; p++)
        {
            // Natural, burst and boost pieces.
            string poolName = pools[p].name;
            if (poolName != "NaturalPieces" && poolName != "Pieces" && poolName != "BoostPieces")
                continue;
            Transform holder = pools[p].holder;
            for (int i = 0; i < holder.childCount; i++)
            {
                Transform piece = holder.GetChild(i);
                if (!piece.gameObject.activeInHierarchy)
                    continue;
                float distance = Vector2.Distance(from, piece.position);
                if (distance < best)
                {
                    closest = piece;
                    best = distance;
                }
            }
        }
        return closest;
    }
}
