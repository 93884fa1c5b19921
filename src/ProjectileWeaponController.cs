/*
 * Base for projectile controllers; by default destroying a projectile returns it to the projectile
 * pool, and subclasses can override this.
 */
using UnityEngine;

public class ProjectileWeaponController : MonoBehaviour 
{
	
    virtual public void DestroyProjectile()
    {
        PoolManager.Instance.ProjectilePool.PoolObject(gameObject);
    }
}
