using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Moves the character up and down while it is airborne (the state machine enables it only then).
/// A jump starts at GamePlayVariables' VikingJumpInitialStrength and, for the length of its
/// JumpVerticalForceOverTimeCurve, gains VikingJumpAccelerationPerSeconds weighted by the curve;
/// it then keeps at most VikingCappedJumpStrength, which it is also set to on reaching
/// VikingMaxJumpStrength. The world gravity lowers the force each step. Time runs at the
/// bullet-time coefficient. Passing the top raises OnCharacterFalling.
/// </summary>
public class CharacterVerticalMove : MonoBehaviour
{
    public const string JUMP_ANIMATION = "jump";
    public const string FALL_ANIMATION = "fall";

    [HideInInspector]
    public GameObjectUnityEvent OnCharacterFalling = new GameObjectUnityEvent();
    [HideInInspector]
    public UnityEvent<string, bool> OnAnimationLaunchedEvent = new UnityEvent<string, bool>();

    /// <summary>
    /// Set by ArcherBowStateController while the bow is drawn: the way down is slowed by
    /// drawingGravityFactor, so the archer can aim in the air.
    /// </summary>
    [HideInInspector]
    public bool isDrawing;

    [SerializeField]
    private float drawingGravityFactor = 0.5f;

    private float _jumpTime;
    private bool _isAccelerating;
    private bool _fallLaunched;

    /// <summary>
    /// The vertical speed, upwards when positive.
    /// </summary>
    public float AppliedForce { get; set; }

    public bool IsMovingUp
    {
        get { return AppliedForce > 0f; }
    }

    void OnEnable()
    {
        _fallLaunched = false;
    }

    void OnDisable()
    {
        // Grounded again: a later fall (walking off a ledge) starts from rest.
        AppliedForce = 0f;
        _isAccelerating = false;
    }

    public void Jump()
    {
        AppliedForce = GamePlayVariables.Instance.VikingJumpInitialStrength;
        _jumpTime = 0f;
        _isAccelerating = true;
        _fallLaunched = false;
        OnAnimationLaunchedEvent.Invoke(JUMP_ANIMATION, false);
    }

    void FixedUpdate()
    {
        GamePlayVariables variables = GamePlayVariables.Instance;
        float deltaTime = Time.fixedDeltaTime * variables.CurrentBulletTimeCoef;

        transform.position += Vector3.up * AppliedForce * deltaTime;

        if (_isAccelerating)
        {
            AnimationCurve curve = variables.JumpVerticalForceOverTimeCurve;
            Keyframe[] keys = curve.keys;
            _jumpTime += deltaTime;
            AppliedForce += variables.VikingJumpAccelerationPerSeconds * curve.Evaluate(_jumpTime) * deltaTime;
            if (AppliedForce >= variables.VikingMaxJumpStrength || keys.Length == 0 || _jumpTime >= keys[keys.Length - 1].time)
            {
                _isAccelerating = false;
                AppliedForce = Mathf.Min(AppliedForce, variables.VikingCappedJumpStrength);
            }
        }

        float gravityFactor = isDrawing && !IsMovingUp ? drawingGravityFactor : 1f;
        AppliedForce -= variables.WorldGravity * gravityFactor * deltaTime;

        if (!IsMovingUp && !_fallLaunched)
        {
            _fallLaunched = true;
            OnAnimationLaunchedEvent.Invoke(FALL_ANIMATION, true);
            OnCharacterFalling.Invoke(gameObject);
        }
    }
}
