using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A list of instances cloned from one prefab, all parented under a root GameObject; isUsing, not
/// activeSelf, decides whether an entry can be handed out.
/// </summary>
public class PrefabPool
{
    /***
     *** Public properties
     ***/
    public List<PrefabPoolObject> poolObjects;
    public bool autoReclaim;

    readonly Vector3 inactivePosition = new Vector3(0, 0, 0);

    /// <summary>
    /// Both the default initial size and the growth step; a pool that runs dry grows by 5 at a
    /// time, so 5, 10, 15.
    /// </summary>
    const int scaleVolume = 5;

    /***
     *** Private properties
     ***/
    string poolName;

    // The original prefab that this pool was created from
    GameObject original;

    // This parent object is a child of PoolMgr and we parent all the PoolObjects
    // to keep the Hierarchy tidy.  One for each PrefabPool
    GameObject rootObject;

    /***
     *** Constructor
     ***/
    public PrefabPool(Transform parent, GameObject prefab, string poolName, bool autoReclaim = true, int initialSize = scaleVolume)
    {
        this.poolName = poolName;
        this.original = prefab;
        this.autoReclaim = autoReclaim;

        // root object to hold the pooled objects
        rootObject = new GameObject(poolName);
        // Keeps the root under the manager's transform, so the whole pool is destroyed along with
        // the manager.
        rootObject.transform.SetParent(parent);
        poolObjects = new List<PrefabPoolObject>();

        ExpandPool(initialSize);
    }

    /// <summary>
    /// Add new objects to pool
    /// </summary>
    /// <param name="count"></param>
    void ExpandPool(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PrefabPoolObject newObj = new PrefabPoolObject();

            // Created under rootObject, so a freshly expanded object already counts as home when
            // ReclaimManually compares parents.
            newObj.gameObject = GameObject.Instantiate(original, rootObject.transform);
            newObj.gameObject.transform.position = inactivePosition;
            // Suffix is the running count, so names go "name 0", "name 1", and numbering keeps
            // going after expansion; once entries are removed, names can repeat.
            newObj.gameObject.name = string.Format("{0} {1}", poolName, poolObjects.Count);
            // Deactivated after placement so no Awake-time behaviour sees a visible instance at
            // the origin.
            newObj.gameObject.SetActive(false);
            newObj.isUsing = false;
            poolObjects.Add(newObj);
        }
    }

    /// <summary>
    /// Returns the next unused object, expanding the pool when none is left
    /// </summary>
    public PrefabPoolObject GetNextInactive()
    {
        // The recursive call always finds a free entry because ExpandPool just added scaleVolume
        // unused objects.
        if (!poolObjects.Any(o => !o.isUsing))
        {
            ExpandPool(scaleVolume);
            return GetNextInactive();
        }

        PrefabPoolObject result = null;

        foreach (PrefabPoolObject o in poolObjects)
        {
            if (!o.isUsing)
            {
                // The object is marked in use but left inactive; the caller must activate and
                // reparent it if needed.
                o.isUsing = true;
                result = o;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Only move inactive objects back to the rootObject...
    /// </summary>
    public void ReclaimInactive()
    {
        for (int i = 0; i < poolObjects.Count; i++)
        {
            PrefabPoolObject poolObj = poolObjects[i];

            // Comparing a Transform with a GameObject never matches, so in practice this test
            // always passes and only the active state and isUsing decide.
            if (poolObj != null && poolObj.gameObject != null && !poolObj.gameObject.activeSelf && poolObj.gameObject.transform.parent != rootObject && poolObj.isUsing)
            {
                poolObj.gameObject.transform.SetParent(rootObject.transform);
                poolObj.isUsing = false;
            }
            else if (poolObj == null || poolObj.gameObject == null)
            {
                // Entries whose object was destroyed are pruned here; the index is stepped back so
                // the next entry is not skipped.
                poolObjects.RemoveAt(i);
                i--;
            }
        }
    }
 
    /// <summary>
    /// Force the release of the given object back to the rootObject, so it doesn't need to be set to inactive first
    /// </summary>
    /// <param name="poolObj"></param>
    public void ReclaimManually(PrefabPoolObject poolObj)
    {
        // As above, a Transform is compared with a GameObject here, so this check always holds and
        // the object is reclaimed even if it is already home.
        if (poolObj.gameObject.transform.parent != rootObject)
        {
            poolObj.gameObject.transform.SetParent(rootObject.transform);
            poolObj.gameObject.SetActive(false);
            poolObj.isUsing = false;
        }
    }
}

// Used the class rather than the struct because we needed referencing and modifying
public class PrefabPoolObject
{
    public GameObject gameObject;
    public bool isUsing;
}
