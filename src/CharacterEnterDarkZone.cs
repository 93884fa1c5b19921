using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Trigger child of the character that tells when it enters and leaves a dark zone (a collider
/// tagged DarkZone).
/// </summary>
public class CharacterEnterDarkZone : MonoBehaviour
{
    public const string DARK_ZONE_TAG = "DarkZone";

    [HideInInspector]
    public UnityEvent OnPlayerEnterDarkZoneEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnPlayerQuitDarkZoneEvent = new UnityEvent();

    /// <summary>
    /// Cleared from outside when the run ends, so a zone left afterwards raises nothing.
    /// </summary>
    [HideInInspector]
    public bool isInDarkZone;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == DARK_ZONE_TAG && !isInDarkZone)
        {
            isInDarkZone = true;
            OnPlayerEnterDarkZoneEvent.Invoke();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == DARK_ZONE_TAG && isInDarkZone)
        {
            isInDarkZone = false;
            OnPlayerQuitDarkZoneEvent.Invoke();
        }
    }
}
