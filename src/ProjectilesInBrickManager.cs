/*
 * Keeps projectiles stuck in a brick under one child container, created on first use, so they move
 * with the brick and can be pooled together when it is cleared.
 */
using UnityEngine;

public class ProjectilesInBrickManager : MonoBehaviour
{
    GameObject projectilesContainer;
    void Start()
    {
    }
    void Update()
    {
    }

    /// <summary>
    /// Reparents the projectile here; a projectile already under another container is moved over.
    /// </summary>
    public void AddProjectileToBrick(GameObject projectile)
    {
        if (projectilesContainer == null)
        {
            projectilesContainer = new GameObject();
            projectilesContainer.transform.SetParent(transform);
        }
        projectile.transform.SetParent(projectilesContainer.transform);
    }

    /// <summary>
    /// Does nothing if no projectile was ever added, and keeps the container for later use.
    /// </summary>
    public void RemoveProjectilesInBrick()
    {
        if (projectilesContainer != null)
        {
            // Walks from the last child, because PoolObject reparents each arrow out of the
            // container.
            for (int i = projectilesContainer.transform.childCount - 1; i >= 0; i--)
            {
                PoolManager.Instance.ProjectilePool.PoolObject(projectilesContainer.transform.GetChild(i).gameObject);
            }
        }
    }
}
