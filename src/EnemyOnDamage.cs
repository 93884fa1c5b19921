using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An enemy's reactions on its Animator: the "Damage" trigger on a hit it survives, the "Death"
/// trigger on death. The death clip's end event calls DeathAnimationEnded.
/// </summary>
[RequireComponent(typeof(Animator))]
public class EnemyOnDamage : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent OnDeathAnimationEnded = new UnityEvent();

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void OnDamage()
    {
        animator.SetTrigger("Damage");
    }

    public void OnDeath()
    {
        animator.SetTrigger("Death");
    }

    /// <summary>
    /// Animation event at the end of the death clip.
    /// </summary>
    public void DeathAnimationEnded()
    {
        OnDeathAnimationEnded.Invoke();
    }
}
