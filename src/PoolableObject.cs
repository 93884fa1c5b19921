using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Put on every prefab a pool hands out. PrefabType is the kind a pool is asked for; several
/// prefabs may share one type, and the pool then chooses among them.
/// </summary>
public class PoolableObject : MonoBehaviour
{
    public enum Types
    {
        // Projectiles
        Arrow,
        Hammer_arrow,
        Troll_stone,
        Enemy_Spiter_projectile,

        // Bricks (world bricks of one type are told apart by their WorldBrickDefinition)
        Brick_Tutorial_00,
        Brick_World_00,

        // Spawnable elements
        Enemy_Flying_Bird,
        PowerUp_BulletTime,
        PowerUp_MultipleShot,
        PowerUp_TNT,
        PowerUp_Guide,

        // Visual effects
        Fx_Explosion,
        FX_Hammer_wave,
        Fx_landingSnow,

        // Scoring feedbacks
        Feedback_GroupKill,

        // Sounds
        SFX_arrowImpact_boom,
        SFX_bend_bow,
        SFX_bonus_get,
        SFX_bulletTime_Intro,
        SFX_bulletTime_Outro,
        SFX_groupKill_Fail,
        SFX_groupKill_Success,
        SFX_jump,
        SFX_landing_jump,
        SFX_playerDeath,
        SFX_shot_classic,
        SFX_shot_head
    }

    /// <summary>
    /// The kind of this prefab, as asked of the pools.
    /// </summary>
    public Types PrefabType;

    /// <summary>
    /// Raised each time the object is given back to its pool, after it has been deactivated.
    /// </summary>
    [HideInInspector]
    public UnityEvent OnObjectPooledEvent = new UnityEvent();
}
