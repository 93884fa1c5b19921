/*
 * Pool of world bricks whose prefab lookup keeps only prefabs of the requested type whose
 * WorldBrickDefinition allows instantiation.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrickPool : AbstractObjectPool
{

    protected override string GetPoolContainerObjectName()
    {
        return "BrickPool";
    }

    /// <summary>
    /// Returns indices into objectPrefabs, or an empty list when nothing qualifies. Every prefab in
    /// this pool needs a WorldBrickDefinition, because it is read for each one.
    /// </summary>
    protected override List<int> GetObjectTypeMatchingIndicesInPool(PoolableObject.Types poolableObjectType)
    {
        List<int> result = new List<int>();
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            PoolableObject poolableObject = objectPrefabs[i];
            WorldBrickDefinition worldBrickDefinitionComp = poolableObject.GetComponent<WorldBrickDefinition>();
            if (poolableObject.PrefabType == poolableObjectType && worldBrickDefinitionComp.CanBeInstantiated)
            {
                result.Add(i);
            }
        }
        return result;
    }
}
