using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named object pools filled in the scene. Each pool keeps its objects under its holder; Spawn
/// reuses the first inactive one (by sibling order) and Despawn deactivates and returns it.
/// </summary>
public class PoolManager : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string name;
        public GameObject prefab;
        public Transform holder;
        public int count;
    }

    public static PoolManager Instance;
    public List<Pool> pools;

    private Dictionary<string, Pool> poolsByName = new Dictionary<string, Pool>();
    private Dictionary<GameObject, Pool> owners = new Dictionary<GameObject, Pool>();

    void Awake()
    {
        Instance = this;
        for (int i = 0; i < pools.Count; i++)
        {
            poolsByName[pools[i].name] = pools[i];
            for (int j = 0; j < pools[i].count; j++)
                Create(pools[i]);
        }
    }

    // The prefab is inactive, so its clones wait inactive under the holder.
    private GameObject Create(Pool pool)
    {
        GameObject obj = Instantiate(pool.prefab, pool.holder);
        if (obj.activeSelf)
            obj.SetActive(false);
        owners[obj] = pool;
        return obj;
    }

    public GameObject Spawn(string poolName, Vector2 min, Vector2 max, Quaternion rotation)
    {
        Vector3 position = new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), 0);
        return Spawn(poolName, position, rotation);
    }

    public GameObject Spawn(string poolName, Vector3 position, Quaternion rotation)
    {
        Pool pool;
        if (!poolsByName.TryGetValue(poolName, out pool))
            throw new KeyNotFoundException("No pool named " + poolName);

        // The first free object keeps its place, so the one just despawned comes back first.
        GameObject obj = null;
        Pool owner;
        for (int i = 0; i < pool.holder.childCount && obj == null; i++)
        {
            GameObject child = pool.holder.GetChild(i).gameObject;
            if (!child.activeSelf && owners.TryGetValue(child, out owner) && owner == pool)
                obj = child;
        }
        if (obj == null)
            obj = Create(pool);

        obj.transform.position = new Vector3(position.x, position.y, 0);
        obj.transform.rotation = rotation;
        obj.SetActive(true);
        return obj;
    }

    public void Despawn(GameObject obj)
    {
        obj.SetActive(false);
        // Objects of no pool (the player) are only deactivated. One already under its holder
        // keeps its sibling index, which bots' team and skin depend on.
        Pool pool;
        if (owners.TryGetValue(obj, out pool) && obj.transform.parent != pool.holder)
            obj.transform.SetParent(pool.holder);
    }
}
