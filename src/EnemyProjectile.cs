using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Trigger of an enemy's projectile (the spitter's spit). Its first contact of a flight, with the
/// archer's body or with one of the archer's arrows, raises the matching event for the weapon
/// controller. OnAttackedByCharacterWeaponEvent is for whoever strikes the projectile with a
/// character's weapon.
/// </summary>
public class EnemyProjectile : MonoBehaviour
{
    [HideInInspector]
    public GameObjectUnityEvent OnCollisionWithVikingBodyTriggerEntered = new GameObjectUnityEvent();
    [HideInInspector]
    public UnityEvent OnCollisionWithVikingWeaponTriggerEntered = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnAttackedByCharacterWeaponEvent = new UnityEvent();

    private bool hasTouched;

    void OnEnable()
    {
        hasTouched = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (hasTouched)
        {
            return;
        }
        CharacterTakeDamage vikingBody = other.GetComponentInParent<CharacterTakeDamage>();
        if (other.GetComponent<ArrowCollisionDetector>() != null)
        {
            hasTouched = true;
            OnCollisionWithVikingWeaponTriggerEntered.Invoke();
        }
        else if (vikingBody != null)
        {
            hasTouched = true;
            OnCollisionWithVikingBodyTriggerEntered.Invoke(vikingBody.gameObject);
        }
    }
}
