using UnityEngine;

/// <summary>
/// Marks a spike or other hazard of a brick. The character's body touching it takes damage, and
/// a death by it counts as HitBySpike rather than HitByEnemy.
/// </summary>
public class HazardController : MonoBehaviour
{
}
