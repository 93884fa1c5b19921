using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The character's hit points, full again on each enable. A damage that leaves none raises
/// OnHitPointsReachedZero with the scoring data of what hit.
/// </summary>
public class HitPoints : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent<ScoringModel.ActionScoringData> OnHitPointsReachedZero = new UnityEvent<ScoringModel.ActionScoringData>();

    [SerializeField]
    private int maxHitPoints = 1;

    private int _hitPoints;

    void OnEnable()
    {
        _hitPoints = maxHitPoints;
    }

    public void TakeDamage(int damage, ScoringModel.ActionScoringData actionScoringData)
    {
        _hitPoints = Mathf.Max(_hitPoints - damage, 0);
        if (_hitPoints == 0)
        {
            OnHitPointsReachedZero.Invoke(actionScoringData);
        }
    }
}
