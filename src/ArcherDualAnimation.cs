using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The archer's two animated halves: both walk or stand, or the upper body draws and releases the
/// bow, turned towards the aim, while the lower body keeps its animation. Each launch is raised as
/// OnAnimationLaunchedEvent (name, loop) for the spine followers.
/// </summary>
public class ArcherDualAnimation : MonoBehaviour
{
    public const string DRAW_ANIMATION = "draw";
    public const string RELEASE_ANIMATION = "release";

    [HideInInspector]
    public UnityEvent<string, bool> OnAnimationLaunchedEvent = new UnityEvent<string, bool>();

    /// <summary>
    /// The bone of the upper body that turns with the aim.
    /// </summary>
    [SerializeField]
    private Transform upperBody;

    public void AnimationArcherDraw()
    {
        OnAnimationLaunchedEvent.Invoke(DRAW_ANIMATION, false);
    }

    public void AnimationArcherRelease()
    {
        OnAnimationLaunchedEvent.Invoke(RELEASE_ANIMATION, false);
    }

    public void WalkBothPart()
    {
        OnAnimationLaunchedEvent.Invoke(CharacterWalking.WALK_ANIMATION, true);
    }

    public void StopBothPart()
    {
        OnAnimationLaunchedEvent.Invoke(CharacterWalking.IDLE_ANIMATION, true);
    }

    /// <summary>
    /// Turns the upper body to the aimed vector's angle.
    /// </summary>
    public void ArcherUpperBodyOrientation(Vector2 arrowVector)
    {
        float angle = Mathf.Atan2(arrowVector.y, arrowVector.x) * Mathf.Rad2Deg;
        upperBody.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public void ResetBodyOrientation()
    {
        upperBody.localRotation = Quaternion.identity;
    }
}
