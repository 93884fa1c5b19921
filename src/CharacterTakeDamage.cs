using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The character's body: the trigger colliders on this child of the character. Touching a hazard
/// (HazardController) or an enemy's hit box (EnemyBodyTakeDamage) raises
/// OnDamageTakenColliderTriggered with the hazard or the enemy; touching the bottom-death zone
/// under the world (a collider on the BottomDeath layer) raises OnBottomDeathColliderTriggered.
/// Nothing is taken while disabled. DisableColliders switches the body off until it is enabled
/// again.
/// </summary>
public class CharacterTakeDamage : MonoBehaviour
{
    public const string BOTTOM_DEATH_LAYER = "BottomDeath";

    [HideInInspector]
    public GameObjectUnityEvent OnDamageTakenColliderTriggered = new GameObjectUnityEvent();
    [HideInInspector]
    public UnityEvent OnBottomDeathColliderTriggered = new UnityEvent();

    void OnEnable()
    {
        foreach (Collider2D body in GetComponents<Collider2D>())
        {
            body.enabled = true;
        }
    }

    public void DisableColliders()
    {
        foreach (Collider2D body in GetComponents<Collider2D>())
        {
            body.enabled = false;
        }
    }

    /// <summary>
    /// For attackers that find the body themselves (the spitter's spit): enemy reached the damage
    /// collider, or with bottomDeath the bottom-death one.
    /// </summary>
    public void OnEnemyDamageCharacter(GameObject enemy, bool bottomDeath)
    {
        if (!enabled)
        {
            return;
        }
        if (bottomDeath)
        {
            OnBottomDeathColliderTriggered.Invoke();
        }
        else
        {
            OnDamageTakenColliderTriggered.Invoke(enemy);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        HazardController hazard = other.GetComponentInParent<HazardController>();
        if (other.gameObject.layer == LayerMask.NameToLayer(BOTTOM_DEATH_LAYER))
        {
            OnEnemyDamageCharacter(other.gameObject, true);
        }
        else if (hazard != null)
        {
            OnEnemyDamageCharacter(hazard.gameObject, false);
        }
        else if (other.GetComponent<EnemyBodyTakeDamage>() != null)
        {
            OnEnemyDamageCharacter(other.GetComponentInParent<EnemyStateController>().gameObject, false);
        }
    }
}
