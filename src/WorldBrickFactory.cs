using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses the world bricks by difficulty and fills each one with its elements (enemies, power-ups,
/// hazards, projectiles) from the pools.
/// </summary>
public class WorldBrickFactory
{
    /// <summary>
    /// The elements put in each brick, so they go back to the pool with it.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> _elementsInBrick = new Dictionary<GameObject, List<GameObject>>();

    /// <summary>
    /// Marks which BrickPool prefabs may be instantiated, then takes a brick of one of them. The
    /// allowed bricks are those whose difficulty lies between (performanceLevel -
    /// baseDifficultyDelta) and performanceLevel or, if there is none, any brick not harder than
    /// performanceLevel. The debug bricks of GamePlayVariables override this: onlyBrickInstantiated
    /// always, firstBrickInstantiate for the first brick. Returns null when no brick is allowed.
    /// </summary>
    public GameObject SpawnBrick(int performanceLevel, bool isFirstBrick)
    {
        List<PoolableObject> allowedPrefabs = MarkAllowedPrefabs(performanceLevel - GamePlayVariables.Instance.baseDifficultyDelta, performanceLevel, isFirstBrick);
        if (allowedPrefabs.Count == 0)
            allowedPrefabs = MarkAllowedPrefabs(int.MinValue, performanceLevel, isFirstBrick);
        if (allowedPrefabs.Count == 0)
            return null;

        // BrickPool picks among the allowed prefabs of the chosen type.
        PoolableObject.Types brickType = allowedPrefabs[Random.Range(0, allowedPrefabs.Count)].PrefabType;
        return PoolManager.Instance.BrickPool.GetObjectForType(brickType, false);
    }

    List<PoolableObject> MarkAllowedPrefabs(int minDifficulty, int maxDifficulty, bool isFirstBrick)
    {
        GamePlayVariables variables = GamePlayVariables.Instance;
        List<PoolableObject> allowedPrefabs = new List<PoolableObject>();
        foreach (PoolableObject prefab in PoolManager.Instance.BrickPool.objectPrefabs)
        {
            WorldBrickDefinition definition = prefab.GetComponent<WorldBrickDefinition>();
            if (variables.onlyBrickInstantiated != null)
                definition.CanBeInstantiated = prefab == variables.onlyBrickInstantiated;
            else if (isFirstBrick && variables.firstBrickInstantiate != null)
                definition.CanBeInstantiated = prefab == variables.firstBrickInstantiate;
            else
                definition.CanBeInstantiated = definition.difficulty >= minDifficulty && definition.difficulty <= maxDifficulty;

            if (definition.CanBeInstantiated)
                allowedPrefabs.Add(prefab);
        }
        return allowedPrefabs;
    }

    /// <summary>
    /// Takes each element of the brick's WorldBrickDefinition from the SpawnableElementPool (a
    /// projectile from the ProjectilePool) and puts it at its spawn point. Enemies are registered
    /// to the brick's EnemiesInBrickManager, so that the brick knows when it is emptied; power-ups
    /// and hazards are not. A brick without a definition (a tutorial brick) gets nothing.
    /// </summary>
    public void InitBrickContent(GameObject brick)
    {
        WorldBrickDefinition definition = brick.GetComponent<WorldBrickDefinition>();
        if (definition == null)
            return;

        List<GameObject> elements = new List<GameObject>();
        for (int i = 0; i < definition.spawnPoints.Length; i++)
        {
            // A projectile (an enemy's spit) comes from the ProjectilePool and flies among the
            // brick's projectiles, which go back to that pool with the brick.
            GameObject element = PoolManager.Instance.SpawnableElementPool.GetObjectForType(definition.spawnableElementTypes[i], false)
                ?? PoolManager.Instance.ProjectilePool.GetObjectForType(definition.spawnableElementTypes[i], false);
            if (element.GetComponent<ProjectileWeaponController>() != null)
                brick.GetComponent<ProjectilesInBrickManager>().AddProjectileToBrick(element);
            else
                element.transform.SetParent(brick.transform);
            element.transform.position = definition.spawnPoints[i].position;
            elements.Add(element);

            EnemyStateController enemy = element.GetComponent<EnemyStateController>();
            if (enemy != null && !IsPowerUp(element))
                brick.GetComponent<EnemiesInBrickManager>().RegisterEnemy(enemy);
        }
        _elementsInBrick[brick] = elements;
    }

    /// <summary>
    /// Gives back to the pool the elements still in the brick; the killed ones were pooled already.
    /// </summary>
    public void ClearBrickContent(GameObject brick)
    {
        List<GameObject> elements;
        if (!_elementsInBrick.TryGetValue(brick, out elements))
            return;

        foreach (GameObject element in elements)
        {
            if (element.transform.parent == brick.transform)
                PoolManager.Instance.SpawnableElementPool.PoolObject(element);
        }
        _elementsInBrick.Remove(brick);
    }

    /// <summary>
    /// A power-up is shot like an enemy, but collected rather than counted as a kill.
    /// </summary>
    public static bool IsPowerUp(GameObject element)
    {
        switch (element.GetComponent<PoolableObject>().PrefabType)
        {
            case PoolableObject.Types.PowerUp_BulletTime:
            case PoolableObject.Types.PowerUp_MultipleShot:
            case PoolableObject.Types.PowerUp_TNT:
            case PoolableObject.Types.PowerUp_Guide:
                return true;
            default:
                return false;
        }
    }
}
