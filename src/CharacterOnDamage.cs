using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The character's damage animation on its Animator: the "Damage" trigger, then, after
/// damageAnimationDuration, the dead body ("Dead" set) and OnDamageAnimationEnded. In the tutorial
/// a hit only plays the animation, since the tutorial revives the character. ShowAliveBody undoes
/// it on recovery.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CharacterOnDamage : MonoBehaviour
{
    public const string DAMAGE_TRIGGER = "Damage";
    public const string DEAD_BOOL = "Dead";

    [HideInInspector]
    public UnityEvent OnDamageAnimationEnded = new UnityEvent();

    [SerializeField]
    private float damageAnimationDuration = 1f;

    private Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void OnDamage(bool inTutorial)
    {
        _animator.SetTrigger(DAMAGE_TRIGGER);
        StopAllCoroutines();
        StartCoroutine(DamageAnimationCoroutine(inTutorial));
    }

    public void ShowAliveBody()
    {
        StopAllCoroutines();
        _animator.SetBool(DEAD_BOOL, false);
    }

    IEnumerator DamageAnimationCoroutine(bool inTutorial)
    {
        yield return new WaitForSeconds(damageAnimationDuration);
        if (!inTutorial)
        {
            _animator.SetBool(DEAD_BOOL, true);
            OnDamageAnimationEnded.Invoke();
        }
    }
}
