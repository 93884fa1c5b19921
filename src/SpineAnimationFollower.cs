using UnityEngine;

/// <summary>
/// A skeleton part that plays the animations the character launches. There is no Spine runtime:
/// each animation is played by name as a state of the Animator beside it (looping is the clip's).
/// </summary>
[RequireComponent(typeof(Animator))]
public class SpineAnimationFollower : MonoBehaviour
{
    private Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void SetAnimation(string animationName, bool loop)
    {
        _animator.Play(animationName);
    }
}
