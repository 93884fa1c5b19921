/*
 * Tracks the enemies living on a brick. Each registered enemy's death callback removes it from the
 * list and pools it, and OnBrickEmptiedEvent fires with the brick when the last registered enemy
 * dies. OnEnable rebuilds the list, so a reused brick starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemiesInBrickManager : MonoBehaviour
{
    public int BonusPoints;

    [HideInInspector]
    public GameObjectUnityEvent OnBrickEmptiedEvent = new GameObjectUnityEvent(); 

    private List<EnemyStateController> registeredEnemiesList;
    
    void OnEnable()
    {
        registeredEnemiesList = new List<EnemyStateController>();
    }

    public void RegisterEnemy(EnemyStateController enemy)
    {
        registeredEnemiesList.Add(enemy);
        // Clears earlier listeners, so the enemy reports its death only to this brick even if
        // another brick registered it before.
        enemy.OnEnemyDeadRegisterEvent.RemoveAllListeners();
        enemy.OnEnemyDeadRegisterEvent.AddListener(RemoveAndPoolDeadEnemy);
    }

    void RemoveAndPoolDeadEnemy(GameObject enemy)
    {
        EnemyStateController enemyStateController = enemy.GetComponent<EnemyStateController>();
        // An enemy not in the list is still pooled but cannot fire the emptied event, so a
        // repeated death report does not fire it twice.
        bool isEnemyInBrickListFound = registeredEnemiesList.Remove(enemyStateController);

        if (isEnemyInBrickListFound && registeredEnemiesList.Count == 0)
        {
           OnBrickEmptiedEvent.Invoke(gameObject);
        }
        PoolManager.Instance.SpawnableElementPool.PoolObject(enemy);
    }
}
