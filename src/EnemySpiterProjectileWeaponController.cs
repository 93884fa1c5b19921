/*
 * Controls an enemy projectile. Hitting the character's body damages the character, while touching
 * or being attacked by the character's weapon only destroys the projectile. Destroying plays the
 * Explode animation instead of pooling at once, and the projectile returns to the pool when
 * OnExplosionFinish runs.
 */
using UnityEngine;

public class EnemySpiterProjectileWeaponController :ProjectileWeaponController
{
    EnemyProjectile projectileScript;
    EnemySpiterProjectileCustomPhysic projectilePhysic;
    SpriteRenderer projectileSpriteRenderer;
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        projectileScript = GetComponentInChildren<EnemyProjectile>();
        projectilePhysic = GetComponentInChildren<EnemySpiterProjectileCustomPhysic>();
        projectileSpriteRenderer = GetComponentInChildren<SpriteRenderer>();

        projectileSpriteRenderer.sortingLayerName = "Projectiles Front";

        // Weapon contact and the weapon-attack event share one handler, so either one ends the
        // projectile.
        projectileScript.OnCollisionWithVikingBodyTriggerEntered.AddListener(OnProjectileAttackCharacter);
        projectileScript.OnCollisionWithVikingWeaponTriggerEntered.AddListener(OnAttackedByCharacterWeapon);
        projectileScript.OnAttackedByCharacterWeaponEvent.AddListener(OnAttackedByCharacterWeapon);
    }

    void OnProjectileAttackCharacter(GameObject attackedCharacter)
    {
        CharacterTakeDamage characterTakeDamage = attackedCharacter.GetComponent<CharacterTakeDamage>();
        if (characterTakeDamage != null)
        {
            characterTakeDamage.OnEnemyDamageCharacter(gameObject, false);
        }
        else
            throw new MissingComponentException("The character " + attackedCharacter.name + " misses the CharacterTakeDamage component");

        DestroyProjectile();
    }

    private void OnAttackedByCharacterWeapon()
    {
        DestroyProjectile();
    }

    /// <summary>
    /// The only path back to the pool here; DestroyProjectile alone leaves the object active.
    /// </summary>
    public void OnExplosionFinish()
    {
        PoolManager.Instance.ProjectilePool.PoolObject(gameObject);
    }

    /// <summary>
    /// Replaces the base pooling with the Explode trigger so the explosion can play first.
    /// </summary>
    public override void DestroyProjectile()
    {
        _animator.SetTrigger("Explode");
    }
}
