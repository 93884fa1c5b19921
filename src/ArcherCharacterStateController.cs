using UnityEngine;

/// <summary>
/// The archer: GenericCharacterStateController's state machine, with its bow. Each state the
/// character enters moves the bow's state machine along (standing, walking, in the air, dying,
/// recovering), and once a shot's release is over the bow goes back to the character's state.
/// Power-ups and the input flags are handed to the bow. When the character stops being the
/// selected one, the listeners GameManager added are dropped, so a later selection adds them once.
/// </summary>
[RequireComponent(typeof(ArcherBowStateController))]
public class ArcherCharacterStateController : GenericCharacterStateController
{
    public ArcherBowStateController ArcherBowStateController { get; private set; }

    public override bool ControllerPlayerCanInputTouch
    {
        get { return base.ControllerPlayerCanInputTouch; }
        set
        {
            base.ControllerPlayerCanInputTouch = value;
            ArcherBowStateController.ArcherPlayerCanInputTouch = value;
        }
    }

    public override bool ControllerPlayerCanShoot
    {
        get { return base.ControllerPlayerCanShoot; }
        set
        {
            base.ControllerPlayerCanShoot = value;
            ArcherBowStateController.ArcherPlayerCanShoot = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        ArcherBowStateController = GetComponent<ArcherBowStateController>();
        ArcherBowStateController.NeedResetToDefaultState.AddListener(FollowCharacterState);
        OnCharacterSelectionChangedEvent.AddListener(OnSelectionChange);
    }

    public override void AddPowerUp(PoolableObject.Types powerUpType)
    {
        SetPowerUp(powerUpType, true);
    }

    public override void RemovePowerUp(PoolableObject.Types powerUpType)
    {
        SetPowerUp(powerUpType, false);
    }

    void SetPowerUp(PoolableObject.Types powerUpType, bool active)
    {
        // Bullet time is GameManager's own; the other power-ups change the shots.
        switch (powerUpType)
        {
            case PoolableObject.Types.PowerUp_MultipleShot:
                ArcherBowStateController.IsMultipleShotActive = active;
                break;
            case PoolableObject.Types.PowerUp_Guide:
                ArcherBowStateController.IsGuidedShotActive = active;
                break;
            case PoolableObject.Types.PowerUp_TNT:
                ArcherBowStateController.IsTntShotActive = active;
                break;
        }
    }

    protected override void ProcessNewStateChange(CharacterStates newState)
    {
        base.ProcessNewStateChange(newState);
        ArcherBowStateController.TryStateChange(GetBowState(newState));
    }

    protected override void ResetToDefaultState()
    {
        base.ResetToDefaultState();
        ArcherBowStateController.ResetToDefaultState();
    }

    ArcherBowStateController.ArcherBowState GetBowState(CharacterStates state)
    {
        switch (state)
        {
            case CharacterStates.walking:
                return ArcherBowStateController.ArcherBowState.bow_walking;
            case CharacterStates.landing:
                // The state landing redirects to.
                return CharacterIsMovingForward ? ArcherBowStateController.ArcherBowState.bow_walking : ArcherBowStateController.ArcherBowState.bow_stopped;
            case CharacterStates.jumping:
            case CharacterStates.falling:
                return ArcherBowStateController.ArcherBowState.bow_in_air;
            case CharacterStates.damaged:
            case CharacterStates.dying:
            case CharacterStates.falling_to_death:
                return ArcherBowStateController.ArcherBowState.bow_dying;
            case CharacterStates.recovering:
                return ArcherBowStateController.ArcherBowState.bow_recovering;
            default:
                return ArcherBowStateController.ArcherBowState.bow_stopped;
        }
    }

    void FollowCharacterState()
    {
        ArcherBowStateController.TryStateChange(GetBowState(currentState));
    }

    void OnSelectionChange()
    {
        if (!characterSelectableScript.Selected)
        {
            OnPlayerEnterDarkZoneEvent.RemoveAllListeners();
            OnPlayerQuitDarkZoneEvent.RemoveAllListeners();
            OnCharacterHasLandedEvent.RemoveAllListeners();
            OnCharacterIsDying.RemoveAllListeners();
            OnPlayerJumpEvent.RemoveAllListeners();
            ArcherBowStateController.OnProjectileFiredEvent.RemoveAllListeners();
            ArcherBowStateController.OnProjectileLostEvent.RemoveAllListeners();
        }
    }
}
