using UnityEngine;

/// <summary>
/// A hit box of an enemy (with EnemyWeakPointScore beside it), on the EnemyBodyForDamage layer
/// that explosions search; a hit on it goes to the enemy's EnemyStateController.
/// </summary>
public class EnemyBodyTakeDamage : MonoBehaviour
{
    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("EnemyBodyForDamage");
    }

    public void OnEnemyDamagedByCharacter(ScoringModel.ActionScoringData actionScoringData)
    {
        GetComponentInParent<EnemyStateController>().OnDamagedByCharacter(actionScoringData);
    }
}
