using UnityEngine;

/// <summary>
/// Tells a head hit box from a body hit box, for the head shot's score.
/// </summary>
public class EnemyWeakPointScore : MonoBehaviour
{
    public bool headHitBox;
}
