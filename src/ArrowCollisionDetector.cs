using UnityEngine;

/// <summary>
/// The arrow's trigger child. It tells what the arrow touched: a hazard (HazardWeaponCollision),
/// an enemy's hit box (EnemyBodyTakeDamage), the off-limit zone or the ground (by their layers),
/// and raises the matching event for ArrowWeaponController. A hazard is checked first, because a
/// hazard may also lie on the ground layer.
/// </summary>
public class ArrowCollisionDetector : MonoBehaviour
{
    public const string GROUND_LAYER = "Ground";
    public const string OFF_LIMIT_LAYER = "OffLimit";

    //Events
    [HideInInspector]
    public GameObjectUnityEvent OnEnemyCollisionTriggerEntered = new GameObjectUnityEvent();
    [HideInInspector]
    public GameObjectUnityEvent OnGroundCollisionTriggerEntered = new GameObjectUnityEvent();
    [HideInInspector]
    public GameObjectUnityEvent OnHazardCollisionTriggerEntered = new GameObjectUnityEvent();
    [HideInInspector]
    public GameObjectUnityEvent OnOffLimitCollisionTriggerEntered = new GameObjectUnityEvent();

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject touched = other.gameObject;
        if (touched.GetComponent<HazardWeaponCollision>() != null)
        {
            OnHazardCollisionTriggerEntered.Invoke(touched);
        }
        else if (touched.GetComponent<EnemyBodyTakeDamage>() != null)
        {
            OnEnemyCollisionTriggerEntered.Invoke(touched);
        }
        else if (touched.layer == LayerMask.NameToLayer(OFF_LIMIT_LAYER))
        {
            OnOffLimitCollisionTriggerEntered.Invoke(touched);
        }
        else if (touched.layer == LayerMask.NameToLayer(GROUND_LAYER))
        {
            OnGroundCollisionTriggerEntered.Invoke(touched);
        }
    }
}
