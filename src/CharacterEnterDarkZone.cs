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

    /// <summary>
    /// Side by side zones overlap the sensor together: the quit event waits for the last one left.
    /// </summary>
    int _zonesOverlapped;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == DARK_ZONE_TAG) _zonesOverlapped++;
        if (other.tag == DARK_ZONE_TAG && !isInDarkZone)
        {
            isInDarkZone = true;
            OnPlayerEnterDarkZoneEvent.Invoke();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == DARK_ZONE_TAG) _zonesOverlapped--;
        if (other.tag == DARK_ZONE_TAG && isInDarkZone && _zonesOverlapped == 0)
        {
            isInDarkZone = false;
            OnPlayerQuitDarkZoneEvent.Invoke();
        }
    }
}
