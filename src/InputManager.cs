using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Static front over the scene's MobileInputs: the shot area's drag in raw screen pixels, the tap
/// area's start position and press event, and the two inversion options.
/// </summary>
public class InputManager : SingleMonoBehaviour<InputManager>
{
    [SerializeField]
    private MobileInputs mobileInputs;

    public static bool IsMoving { get { return singleton.mobileInputs.IsMoving; } }

    /// <summary>
    /// Drag of the shot area from its start, in screen pixels.
    /// </summary>
    public static Vector2 AxisRaw { get { return singleton.mobileInputs.Axis; } }

    public static Vector2 StartPosRaw { get { return singleton.mobileInputs.StartPos; } }

    public static Vector2 StartTapPosRaw { get { return singleton.mobileInputs.StartTapPos; } }

    public static UnityEvent OnActionKeyPressed { get { return singleton.mobileInputs.OnActionKeyPressed; } }

    /// <summary>
    /// Swaps the tap and shot areas' sides.
    /// </summary>
    public static bool InvertTapArea
    {
        set { singleton.mobileInputs.Invert = value; }
    }

    /// <summary>
    /// When true the arrow leaves in the drag's direction instead of against it (the saved option).
    /// </summary>
    public static bool InvertShootDirection
    {
        get { return GamePlayVariables.Instance.InvertShootDirection; }
        set { GamePlayVariables.Instance.InvertShootDirection = value; }
    }

    /// <summary>
    /// The saved side option applies from the start; MenuOptions changes it afterwards.
    /// </summary>
    void Start()
    {
        InvertTapArea = GamePlayVariables.Instance.InverTapArea;
    }

    /// <summary>
    /// Turns both screen areas on or off; an area turned off forgets its touch.
    /// </summary>
    public void SetActive(bool active)
    {
        mobileInputs.gameObject.SetActive(active);
    }
}
