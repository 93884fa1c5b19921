using UnityEngine;

/// <summary>
/// Pool of the elements spawned on bricks (enemies, power-ups) under the container object
/// "SpawnableElementPool".
/// </summary>
public class SpawnableElementPool : AbstractObjectPool
{
    protected override string GetPoolContainerObjectName()
    {
        return "SpawnableElementPool";
    }
}
