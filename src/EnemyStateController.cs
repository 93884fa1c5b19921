using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// State machine of an enemy. Each hit by the character's weapons costs a hit point and is
/// reported for scoring; at zero the enemy dies: its hit boxes stop, its death animation plays,
/// and once that has ended it reports itself once (OnEnemyDeadRegisterEvent) so that its brick
/// can pool it. A pooled enemy comes back whole.
/// </summary>
[RequireComponent(typeof(EnemyOnDamage))]
public class EnemyStateController : MonoBehaviour
{
    //Events
    [HideInInspector]
    public GameObjectUnityEvent OnEnemyDeadRegisterEvent = new GameObjectUnityEvent();

    /// <summary>
    /// Each hit taken, with the scoring data of the projectile that hit.
    /// </summary>
    [HideInInspector]
    public UnityEvent<ScoringModel.ActionScoringData> OnEnemyDamagedEvent = new UnityEvent<ScoringModel.ActionScoringData>();

    /// <summary>
    /// The moment the hit points reach zero.
    /// </summary>
    [HideInInspector]
    public UnityEvent OnEnemyDeadEvent = new UnityEvent();

    [SerializeField]
    private int maxHitPoints = 1;

    private int hitPoints;
    private EnemyStates currentState;
    private EnemyOnDamage enemyOnDamageScript;
    protected Animator animator;

    public enum EnemyStates
    {
        idle = 0,
        flying = 1,
        dying = 2,
        dead = 3
    }

    /// <summary>
    /// The state a new or pooled enemy starts in.
    /// </summary>
    protected virtual EnemyStates DefaultState { get { return EnemyStates.idle; } }

    protected virtual void Awake()
    {
        animator = GetComponent<Animator>();
        enemyOnDamageScript = GetComponent<EnemyOnDamage>();
        enemyOnDamageScript.OnDeathAnimationEnded.AddListener(OnDeathAnimationEnded);
    }

    void OnEnable()
    {
        hitPoints = maxHitPoints;
        currentState = DefaultState;
        ProcessNewStateChange(currentState);
    }

    /// <summary>
    /// Any state may be entered again (so an animation stopped by a pause restarts), except out
    /// of death.
    /// </summary>
    public void TryStateChange(EnemyStates newState)
    {
        if (currentState == EnemyStates.dying || currentState == EnemyStates.dead)
        {
            return;
        }
        ProcessNewStateChange(newState);
        currentState = newState;
    }

    protected virtual void ProcessNewStateChange(EnemyStates newState)
    {
        // Dead enemies are no longer hit, and no longer hurt.
        foreach (Collider2D hitBox in GetComponentsInChildren<Collider2D>())
        {
            hitBox.enabled = newState != EnemyStates.dying;
        }
        if (newState == EnemyStates.dying)
        {
            enemyOnDamageScript.OnDeath();
        }
    }

    /// <summary>
    /// Called through EnemyBodyTakeDamage by the projectile that hit one of the hit boxes.
    /// </summary>
    public void OnDamagedByCharacter(ScoringModel.ActionScoringData actionScoringData)
    {
        if (currentState == EnemyStates.dying || currentState == EnemyStates.dead)
        {
            return;
        }
        hitPoints--;
        OnEnemyDamagedEvent.Invoke(actionScoringData);
        if (hitPoints <= 0)
        {
            TryStateChange(EnemyStates.dying);
            OnEnemyDeadEvent.Invoke();
        }
        else
        {
            enemyOnDamageScript.OnDamage();
        }
    }

    private void OnDeathAnimationEnded()
    {
        if (currentState == EnemyStates.dying)
        {
            currentState = EnemyStates.dead;
            OnEnemyDeadRegisterEvent.Invoke(gameObject);
        }
    }
}
