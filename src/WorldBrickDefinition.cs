using UnityEngine;

/// <summary>
/// On each world brick prefab: how hard the brick is, whether BrickPool may pick it now, and the
/// elements it spawns with.
/// </summary>
public class WorldBrickDefinition : MonoBehaviour
{
    /// <summary>
    /// The brick's difficulty. The brick factory selects bricks whose difficulty lies between
    /// (current difficulty - GamePlayVariables.baseDifficultyDelta) and the current difficulty.
    /// </summary>
    public int difficulty;

    /// <summary>
    /// Set on the prefab by the brick factory before it asks BrickPool for a brick; BrickPool only
    /// picks prefabs where it is true.
    /// </summary>
    [HideInInspector]
    public bool CanBeInstantiated = true;

    /// <summary>
    /// Where the brick factory puts the brick's elements: spawnableElementTypes[i], taken from the
    /// SpawnableElementPool, goes to spawnPoints[i].
    /// </summary>
    public Transform[] spawnPoints = new Transform[0];

    public PoolableObject.Types[] spawnableElementTypes = new PoolableObject.Types[0];
}
