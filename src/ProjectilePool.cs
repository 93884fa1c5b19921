/*
 * Object pool for projectiles, with a container object named ProjectilePool.
 */
using UnityEngine;

public class ProjectilePool : AbstractObjectPool
{

    protected override string GetPoolContainerObjectName()
    {
        return "ProjectilePool";
    }

}
