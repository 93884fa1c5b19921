using UnityEngine;

/// <summary>
/// A skeleton part that plays the animations the character launches. There is no Spine runtime:
/// the animation is kept by name and played as the state of the Animator beside it.
/// </summary>
[RequireComponent(typeof(Animator))]
public class SpineAnimationFollower : MonoBehaviour
{
    /// <summary>
    /// The animation playing now, and whether it loops.
    /// </summary>
    public string AnimationName { get; private set; }
    public bool Loop { get; private set; }

    private Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void SetAnimation(string animationName, bool loop)
    {
        AnimationName = animationName;
        Loop = loop;
        _animator.Play(animationName);
    }
}
