using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Launches the character's walk and idle animations. Each launch is raised as
/// OnAnimationLaunchedEvent (name, loop), which the character's spine followers play.
/// </summary>
public class CharacterWalking : MonoBehaviour
{
    public const string WALK_ANIMATION = "walk";
    public const string IDLE_ANIMATION = "idle";

    [HideInInspector]
    public UnityEvent<string, bool> OnAnimationLaunchedEvent = new UnityEvent<string, bool>();

    public void Walk()
    {
        OnAnimationLaunchedEvent.Invoke(WALK_ANIMATION, true);
    }

    public void SetIdle()
    {
        OnAnimationLaunchedEvent.Invoke(IDLE_ANIMATION, true);
    }
}
