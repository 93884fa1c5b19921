using UnityEngine;

/// <summary>
/// For the characters that have it enabled: the enemy that damaged the character takes a hit
/// back. Hazards and projectiles, which are no enemy, take nothing.
/// </summary>
public class CharacterReturnDamageToEnemy : MonoBehaviour
{
    public void OnEnemyDamageCharacter(GameObject enemy)
    {
        EnemyStateController enemyStateController = enemy.GetComponent<EnemyStateController>();
        if (enemyStateController != null)
        {
            // The hit is scored where the enemy stands.
            ScoringModel.ActionScoringData actionScoringData = new ScoringModel.ActionScoringData();
            actionScoringData.enemyPos = enemy.transform.position;
            actionScoringData.projectileFinalPos = enemy.transform.position;
            enemyStateController.OnDamagedByCharacter(actionScoringData);
        }
    }
}
