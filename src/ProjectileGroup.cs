/*
 * Holds the arrows of one multiple shot and removes the group once they are done. Each arrow's
 * DestroyArrow calls CheckProjectileGroup. When three arrows count as finished, the combo resets
 * if none of them hit, every arrow is pooled, and the group object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ProjectileGroup : MonoBehaviour
{
    [HideInInspector]
    public List<ArrowWeaponController> arrows;

    [HideInInspector]
    public UnityEvent comboResetEvent = new UnityEvent();

    void Awake()
    {
        arrows = new List<ArrowWeaponController>();
    }

    public void CheckProjectileGroup()
    {
        if (gameObject != null)
        {
            int nbNotFlyingArrow = 0;
            int nbMissedArrows = 0;
            foreach (ArrowWeaponController arrow in arrows)
            {
                // An arrow counts as finished once it stops flying or is deactivated, so an arrow
                // stuck in a brick counts while it is still visible.
                if (!arrow.isFlying || !arrow.gameObject.activeInHierarchy||arrow == null)
                {
                    nbNotFlyingArrow++;
                    if (arrow != null && !arrow.enemyHitted)
                    {
                        nbMissedArrows++;
                    }
                }
            }
            if (nbNotFlyingArrow == 3)
            {
                // When all three missed, the combo resets.
                if(nbMissedArrows == 3)
                {
                    comboResetEvent.Invoke();
                }
                
                DeleteAllArrow();
            }
        }

    }

    /// <summary>
    /// Pools every arrow, including ones stuck in bricks, then destroys the group object itself.
    /// </summary>
    public void DeleteAllArrow()
    {
        foreach (ArrowWeaponController arrow in arrows)
        {
            PoolManager.Instance.ProjectilePool.PoolObject(arrow.gameObject);
        }
        Object.Destroy(gameObject);
    }
}
