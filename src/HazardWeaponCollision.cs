using UnityEngine;

/// <summary>
/// Marks a hazard's collider (a spike) that stops the character's arrows: ArrowCollisionDetector
/// reports it as a hazard, where the arrow sticks.
/// </summary>
public class HazardWeaponCollision : MonoBehaviour
{
}
