using UnityEngine;

/// <summary>
/// The flying bird: it starts flying, and each request to fly (GameManager asks again at every
/// start, resume and restart) sets its animator flying again.
/// </summary>
public class FlyingBirdStateController : EnemyStateController
{
    protected override EnemyStates DefaultState { get { return EnemyStates.flying; } }

    protected override void ProcessNewStateChange(EnemyStates newState)
    {
        base.ProcessNewStateChange(newState);
        animator.SetBool("flying", newState == EnemyStates.flying);
    }
}
