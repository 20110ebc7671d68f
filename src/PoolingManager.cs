using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;

using MivoNor.Utils;

/// <summary>
/// Owns one PrefabPool per prefab, keyed by the prefab asset itself, so two different prefabs that
/// share a name still get separate pools.
/// </summary>
public class PoolingManager : MonoSingleton<PoolingManager>
{
    /***
     *** Private properties
     ***/
    [Space(10)]
    [SerializeField] List<PooledObjectData> preloadedObjects;

    // dictionary that maps the original prefab to its pool object
    Dictionary<GameObject, PrefabPool> pools;

    // Check for auto-returning objects at variable intervals
    const float RECLAIM_CHECK_FREQUENCY = 3.0f;

    /***
     *** MonoSingleton / Unity methods
     ***/
    protected override void Init()
    {
        base.Init();

        // Init the pool dictionary
        pools = new Dictionary<GameObject, PrefabPool>();

        // Preload all the configured pooled objects
        for (int i = 0; i < preloadedObjects.Count; i++)
        {
            GameObject prefab = this.preloadedObjects[i].prefab;
            bool managedByPoolMgr = true;
            // Preloaded pools start in auto-reclaim mode; a later GetNextInactive call can switch
            // the mode because the flag is per pool, not per object.
            PrefabPool pool = new PrefabPool(this.transform, prefab, prefab.name, managedByPoolMgr, this.preloadedObjects[i].initialPoolSize);
            // Listing the same prefab twice in preloadedObjects makes Dictionary.Add throw here,
            // which stops the rest of Init from running, the reclaim coroutine included.
            pools.Add(prefab, pool);
        }

        // Started only after every preload pool exists, so the first reclaim pass never sees a
        // half-built dictionary.
        base.StartCoroutine(this.CR_PassiveObjectReclaim());
    }

    /***
     *** Public methods
     ***/
    public GameObject GetNextInactive(GameObject original, bool autoRelaim = true)
    {
        // A prefab seen for the first time gets a pool of the default size, built synchronously,
        // so the first request for it can spike a frame.
        if (!pools.ContainsKey(original))
            pools.Add(original, new PrefabPool(this.transform, original, original.name, autoRelaim));

        // The flag is overwritten on every call, so the last caller decides the mode for every
        // object already handed out from this pool.
        pools[original].autoReclaim = autoRelaim;
        return pools[original].GetNextInactive().gameObject;
    }

    /// <summary>
    /// Manually release the specified GameObject (if it was managed by this pooling manager)
    /// </summary>
    /// <param name="gameObject"></param>
    public void ReleaseManually(GameObject gameObject)
    {
        //  Iterate over all the pools
        foreach (PrefabPool pool in pools.Values)
        {
            // See if the given object belongs to this pool
            PrefabPoolObject result = pool.poolObjects.FirstOrDefault(p => p.gameObject == gameObject);

            // If the given object belonged to this pool...
            if (result != null)
            {
                // If we're in auto-return mode...
                if (pool.autoReclaim)
                {
                    // Force this object to disable itself and manage itself accordingly
                    gameObject.SetActive(false);
                    // This sweeps the whole pool, so other deactivated objects from it are
                    // reclaimed now too, not just the one passed in.
                    pool.ReclaimInactive();
                }
                else
                {
                    // Else, we're in manual release mode, so reclaim just this object, and only if it's marked as still being in use
                    foreach (PrefabPoolObject poolObj in pool.poolObjects.ToList())
                    {
                        // ToList above lets the matching entry be removed from poolObjects while
                        // this loop is still running.
                        if (poolObj.gameObject == gameObject)
                        {
                            // Unity's overloaded == treats a destroyed object as null, so a
                            // destroyed instance is dropped from the pool rather than reparented.
                            if (gameObject != null)
                                pool.ReclaimManually(poolObj);
                            else
                                pool.poolObjects.Remove(poolObj);
                        }
                    }
                }
            }
        }
    }

    /***
     *** Private methods
     ***/
    /// <summary>
    /// Perform auto-reclaiming of GameObjects.. but only for GameObjects whose pool is in auto-reclaim mode
    /// </summary>
    void ReclaimAll()
    {
        // Pools in manual mode are skipped, so their objects stay marked in use until
        // ReleaseManually is called.
        foreach (PrefabPool pool in pools.Values)
        {
            if (pool.autoReclaim)
                pool.ReclaimInactive();
        }
    }

    /// <summary>
    /// At intervals, perform reclaiming on objects whose pool is in auto-reclaim mode
    /// </summary>
    /// <returns></returns>
    IEnumerator CR_PassiveObjectReclaim()
    {
        // Runs for as long as this component is enabled; Unity stops the coroutine if the object
        // is disabled or destroyed.
        while (true)
        {
            // An object deactivated by its user can wait up to 3 seconds before it is handed out
            // again, so a burst of requests may expand the pool instead.
            yield return new WaitForSeconds(RECLAIM_CHECK_FREQUENCY);
            ReclaimAll();
        }
    }

    [Serializable]
    public class PooledObjectData
    {
        public GameObject prefab;
        public int initialPoolSize = 5;
    }
}
