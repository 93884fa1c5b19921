using UnityEngine;

/// <summary>
/// Collects projectiles stuck in a brick so they are pooled when the brick is removed.
/// </summary>
public class ProjectilesInBrickManager : MonoBehaviour
{
    GameObject projectilesContainer;
    void Start()
    {
    }
    void Update()
    {
    }

    public void AddProjectileToBrick(GameObject projectile)
    {
        // The container is created lazily on first use and then reused, child of the brick.
        if (projectilesContainer == null)
        {
            projectilesContainer = new GameObject();
            projectilesContainer.transform.SetParent(transform);
        }
        projectile.transform.SetParent(projectilesContainer.transform);
    }

    public void RemoveProjectilesInBrick()
    {
        if (projectilesContainer != null)
        {
            // Removal while the children are enumerated can skip some if PoolObject reparents
            // them.
            foreach (Transform arrow in projectilesContainer.transform)
            {
                PoolManager.Instance.ProjectilePool.PoolObject(arrow.gameObject);
            }
        }
    }
}
