using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the pools. Objects given back wait, inactive, under a container object named by
/// GetPoolContainerObjectName; an object handed out stays under the container until its user
/// moves it.
/// </summary>
public abstract class AbstractObjectPool : MonoBehaviour
{
    /// <summary>
    /// The prefabs this pool can instantiate.
    /// </summary>
    public PoolableObject[] objectPrefabs;

    private GameObject container;

    /// <summary>
    /// Pooled instances, one list per prefab index.
    /// </summary>
    private Dictionary<int, List<GameObject>> pooledObjects = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// The prefab index of each instance this pool created.
    /// </summary>
    private Dictionary<GameObject, int> prefabIndexOfInstance = new Dictionary<GameObject, int>();

    protected abstract string GetPoolContainerObjectName();

    void Awake()
    {
        // A child of the pool, so it lives as long as the pool does.
        container = new GameObject(GetPoolContainerObjectName());
        container.transform.SetParent(transform);
    }

    /// <summary>
    /// The indices in objectPrefabs of the prefabs that may serve a request for this type.
    /// </summary>
    protected virtual List<int> GetObjectTypeMatchingIndicesInPool(PoolableObject.Types poolableObjectType)
    {
        List<int> result = new List<int>();
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            if (objectPrefabs[i].PrefabType == poolableObjectType)
            {
                result.Add(i);
            }
        }
        return result;
    }

    /// <summary>
    /// Picks one of the matching prefabs at random, then hands out a pooled instance of it, or a new
    /// one when none waits (unless onlyPooled, which then returns null). Returns null when no prefab
    /// matches. The object comes back active.
    /// </summary>
    public GameObject GetObjectForType(PoolableObject.Types poolableObjectType, bool onlyPooled)
    {
        List<int> matchingIndices = GetObjectTypeMatchingIndicesInPool(poolableObjectType);
        if (matchingIndices.Count == 0)
        {
            return null;
        }
        int prefabIndex = matchingIndices[Random.Range(0, matchingIndices.Count)];

        List<GameObject> pooled;
        if (pooledObjects.TryGetValue(prefabIndex, out pooled))
        {
            // Objects destroyed while pooled (with their parent, for instance) are dropped.
            pooled.RemoveAll(pooledObject => pooledObject == null);
            if (pooled.Count > 0)
            {
                GameObject reused = pooled[pooled.Count - 1];
                pooled.RemoveAt(pooled.Count - 1);
                reused.SetActive(true);
                return reused;
            }
        }
        if (onlyPooled)
        {
            return null;
        }

        PoolableObject created = Instantiate(objectPrefabs[prefabIndex], container.transform);
        created.gameObject.SetActive(true);
        prefabIndexOfInstance[created.gameObject] = prefabIndex;
        return created.gameObject;
    }

    /// <summary>
    /// Takes an object back: deactivates it, puts it under the container and raises its
    /// OnObjectPooledEvent. An object this pool did not create joins the first prefab of its type.
    /// </summary>
    public void PoolObject(GameObject objectToPool)
    {
        PoolableObject poolableObject = objectToPool.GetComponent<PoolableObject>();
        int prefabIndex;
        if (!prefabIndexOfInstance.TryGetValue(objectToPool, out prefabIndex))
        {
            prefabIndex = System.Array.FindIndex(objectPrefabs, prefab => prefab.PrefabType == poolableObject.PrefabType);
            prefabIndexOfInstance[objectToPool] = prefabIndex;
        }

        List<GameObject> pooled;
        if (!pooledObjects.TryGetValue(prefabIndex, out pooled))
        {
            pooled = new List<GameObject>();
            pooledObjects[prefabIndex] = pooled;
        }
        // Giving back an object twice must not hand it out twice.
        if (pooled.Contains(objectToPool))
        {
            return;
        }

        objectToPool.SetActive(false);
        objectToPool.transform.SetParent(container.transform);
        pooled.Add(objectToPool);
        poolableObject.OnObjectPooledEvent.Invoke();
    }
}
