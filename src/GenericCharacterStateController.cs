/*
 * Runs the character's state machine. Each state request goes through TryStateChange: a subclass
 * may redirect it, repeats are dropped, CheckIfAbortOnStateCondition and CheckForValidStatePair
 * may veto it, and ProcessNewStateChange then switches the sibling movement, damage and ground
 * scripts on or off before the new state is recorded. Requests come from listeners that Awake
 * wires to those components (landing, falling, damage, hit points at zero, pooling) and from the
 * CharacterIsMovingForward setter. ProcessNewStateChange runs before currentState changes, so
 * nested requests made inside it still see the old state. Jump count, invincibility and renderer
 * sorting are shared across all the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CharacterWalking))]
[RequireComponent(typeof(CharacterOnDamage))]
[RequireComponent(typeof(CharacterStayOnGround))]
[RequireComponent(typeof(CharacterVerticalMove))]
[RequireComponent(typeof(HitPoints))]
public class GenericCharacterStateController : MonoBehaviour
{
    /// <summary>
    /// The states the machine can be in. no_state is what ResetToDefaultState sets. stateCount_ is
    /// the last member. The base checks here have no case for berserker_attacking, so it is neither
    /// vetoed nor processed unless a subclass handles it.
    /// </summary>
    public enum CharacterStates
    {
        no_state,
		waiting,
        stopped,
        walking,
        jumping,
        falling,
        landing,
        damaged,
        dying,
        falling_to_death,
		recovering,
        berserker_attacking,
		
        stateCount_
    }

    /// <summary>
    /// Holds the state that was current before the last accepted change. The falling case reads it
    /// to decide whether walking off an edge counts as a used jump.
    /// </summary>
    protected CharacterStates previousState = CharacterStates.no_state;
    public CharacterStates currentState = CharacterStates.no_state;
	
    /// <summary>
    /// These events are hidden in the inspector, so listeners are added from code. This controller
    /// re-raises them for input, landing, death, dark-zone, damage and recovery moments.
    /// </summary>
    [HideInInspector]
	public UnityEvent OnCharacterSelectionChangedEvent = new UnityEvent();
    [HideInInspector]
	public UnityEvent OnPlayerJumpEvent = new UnityEvent();
    [HideInInspector]
	public UnityEvent OnCharacterHasLandedEvent = new UnityEvent();
    [HideInInspector]
	public UnityEvent OnCharacterIsDying = new UnityEvent();
    [HideInInspector]
	public UnityEvent OnCharacterIsDead = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnPlayerEnterDarkZoneEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnPlayerQuitDarkZoneEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnPlayerTakeDamageEvent = new UnityEvent();
    /// <summary>
    /// Invoked with false when the invincibility blink starts and with true when it ends, so
    /// listeners can block and restore player input.
    /// </summary>
    [HideInInspector]
    public BoolUnityEvent SetInputEvent = new BoolUnityEvent();
    [HideInInspector]
    public UnityEvent RecoverFinishEvent = new UnityEvent();

    protected CharacterWalking characterWalkingScript;
    [HideInInspector]
    public CharacterStayOnGround characterStayOnGroundScript;
    protected CharacterAnticipateGroundContact characterAnticipateGroundContactScript;
    protected CharacterVerticalMove characterVerticalMoveScript;
    protected CharacterTakeDamage characterTakeDamageScript;
    protected HitPoints characterHitPointsScript;
    protected CharacterOnDamage characterOnDamageScript;
    protected PoolableObject poolableObjectScript;
    protected CharacterReturnDamageToEnemy characterReturnDamageToEnemyScript;
    protected CharacterEnterDarkZone characterEnterDarkZoneScript;
    protected ComboEffectOnPlayer comboEffectOnPlayerScript;
    [HideInInspector]
    public CharacterSelectable characterSelectableScript;

    [SerializeField] protected SpineAnimationFollower[] spineFollowers;

    /// <summary>
    /// While true, both damaged and dying are aborted. It is set by the tutorial damage case and by
    /// InvincibilityCoroutine. In this file only the end of InvincibilityCoroutine sets it back to
    /// false.
    /// </summary>
    public bool IsInvincible { get; private set; } = false;

    /// <summary>
    /// The x coordinate the recovering state moves the character to. The current y is kept and z is
    /// forced to 0.
    /// </summary>
    [HideInInspector]
    public float reviveXPos;
    protected bool isInTutorial;

    private bool characterIsMovingForward = false;
    bool genericControllerPlayerCanInputTouch = false;
    private bool genericControllerPlayerCanShoot = true;
    private bool genericControllerPlayerCanJump = true;

    /// <summary>
    /// Keeps the ground height from the latest landing. The value written here is only the starting
    /// value until the first landing overwrites it.
    /// </summary>
    [HideInInspector]
    public float lastLandedPosY = 0.8330479f;

    [SerializeField]
    private List<MeshRenderer> _meshRenderers;
    [SerializeField]
    private GameObject _feetOfTheCharacter;
    [SerializeField]
    public ParticleSystem _dashSnowParticles;

    /// <summary>
    /// When set, jumping is accepted even while already jumping or falling, up to two jumps counted
    /// in _jumpCount.
    /// </summary>
    [SerializeField]
    private bool _canDoubleJump;
    /// <summary>
    /// Counts jumps since the last landing. It goes up on each jump and once on walking off an
    /// edge, and is reset to 0 by landing and recovering.
    /// </summary>
    private int _jumpCount;

    [HideInInspector]
    public ReviveMenu.DeathType deathType;

    public string lastLandedBrickName
    {
        get { return characterStayOnGroundScript.lastLandedBrickName; }
    }

    /// <summary>
    /// Changing this flag is itself a state request. Turning it on tries walking and turning it off
    /// tries stopped. Assigning the value it already holds does nothing, so no request is sent.
    /// </summary>
    public bool CharacterIsMovingForward
    {
        get { return characterIsMovingForward; }

        set
        {
            if (value != characterIsMovingForward)
            {
                characterIsMovingForward = value;

                if (characterIsMovingForward)
                {
                    TryStateChange(CharacterStates.walking);
                }
                else
                {
                    TryStateChange(CharacterStates.stopped);
                }
            }
        }
    }

    /// <summary>
    /// Passes straight through to the vertical mover's applied force.
    /// </summary>
    public float CurrentVerticalForce
    {
        get { return characterVerticalMoveScript.AppliedForce; }
        set { characterVerticalMoveScript.AppliedForce = value; }
    }

    /// <summary>
    /// Virtual so a subclass can change how input permission is stored. The base version keeps it
    /// in the private field.
    /// </summary>
    public virtual bool ControllerPlayerCanInputTouch
    {
        get { return genericControllerPlayerCanInputTouch; }
        set { genericControllerPlayerCanInputTouch = value; }
    }

    public virtual bool ControllerPlayerCanShoot
    {
        get { return genericControllerPlayerCanShoot; }
        set { genericControllerPlayerCanShoot = value; }
    }

    /// <summary>
    /// CheckIfAbortOnStateCondition reads genericControllerPlayerCanJump directly. An override of
    /// this property that does not store into that field has no effect on whether a jump is
    /// aborted.
    /// </summary>
    public virtual bool ControllerPlayerCanJump
    {
        get { return genericControllerPlayerCanJump; }
        set { genericControllerPlayerCanJump = value; }
    }

    /// <summary>
    /// Caches the sibling components and subscribes to their events. Each component whose event
    /// gets AddListener here must exist on this object, or on a child for the
    /// GetComponentInChildren calls; otherwise Awake throws at that line.
    /// </summary>
    protected virtual void Awake()
    {
        characterWalkingScript = GetComponent<CharacterWalking>();

        characterStayOnGroundScript = GetComponent<CharacterStayOnGround>();
        characterStayOnGroundScript.OnCharacterLanding.AddListener(OnCharacterLanding);
        characterStayOnGroundScript.OnCharacterNotGroundedAnymore.AddListener(OnCharacterNotGroundedAnymore);

        characterAnticipateGroundContactScript = GetComponent<CharacterAnticipateGroundContact>();
        characterAnticipateGroundContactScript.OnCharacterAlmostLanding.AddListener(OnCharacterAlmostLanding);
        characterAnticipateGroundContactScript.OnCharacterFarFromLanding.AddListener(OnCharacterFarFromLanding);

        characterVerticalMoveScript = GetComponent<CharacterVerticalMove>();
        characterVerticalMoveScript.OnCharacterFalling.AddListener(OnCharacterFalling);

        characterTakeDamageScript = GetComponentInChildren<CharacterTakeDamage>();
        characterTakeDamageScript.OnDamageTakenColliderTriggered.AddListener(OnDamageTaken);
        characterTakeDamageScript.OnBottomDeathColliderTriggered.AddListener(OnCharacterFallingToDeath);

        characterEnterDarkZoneScript = GetComponentInChildren<CharacterEnterDarkZone>();
        characterEnterDarkZoneScript.OnPlayerEnterDarkZoneEvent.AddListener(OnPlayerEnterDarkZone);
        characterEnterDarkZoneScript.OnPlayerQuitDarkZoneEvent.AddListener(OnPlayerQuitDarkZone);

        characterHitPointsScript = GetComponent<HitPoints>();
        characterHitPointsScript.OnHitPointsReachedZero.AddListener(OnCharacterHitPointsReachZero);

        characterOnDamageScript = GetComponent<CharacterOnDamage>();
        characterOnDamageScript.OnDamageAnimationEnded.AddListener(OnDamageAnimationEnded);

        poolableObjectScript = GetComponent<PoolableObject>();
        poolableObjectScript.OnObjectPooledEvent.AddListener(OnObjectPooled);

        comboEffectOnPlayerScript = GetComponent<ComboEffectOnPlayer>();
        characterReturnDamageToEnemyScript = GetComponent<CharacterReturnDamageToEnemy>();

        characterSelectableScript = GetComponent<CharacterSelectable>();
        characterSelectableScript.OnSelectionChangedEvent.AddListener(OnSelectionChanged);

        // Spine followers only mirror animations when at least one is assigned. In that case an
        // ArcherDualAnimation component must also be present, because its event is subscribed here
        // without a check.
        if (spineFollowers.Length > 0)
        {
            characterWalkingScript.OnAnimationLaunchedEvent.AddListener(AnimateSpineFollower);
            characterVerticalMoveScript.OnAnimationLaunchedEvent.AddListener(AnimateSpineFollower);

            GetComponent<ArcherDualAnimation>().OnAnimationLaunchedEvent.AddListener(AnimateSpineFollower);
        }
    }

    /// <summary>
    /// Resets the state, then sorts the mesh renderers in the Grounds layer below the last detected
    /// ground order. For example, lastSortingOrderDetected 1000, selectable index 2 and renderer 1
    /// give 1000 - 900 - 1 + 20 = 119. Renderers later in the list sort behind earlier ones, and
    /// each index adds a band of 10.
    /// </summary>
    protected virtual void Start()
    {
        ResetToDefaultState();

        for (int i = 0; i < _meshRenderers.Count; i++)
        {
            _meshRenderers[i].sortingLayerName = "Grounds";
            _meshRenderers[i].sortingOrder = characterStayOnGroundScript.lastSortingOrderDetected - 900 - i + characterSelectableScript.index * 10;
        }
    }

    /// <summary>
    /// Runs once per frame after all Update calls, so the per-state work in OnStateCycle sees this
    /// frame's movement.
    /// </summary>
    void LateUpdate()
    {
        OnStateCycle();
    }

    /// <summary>
    /// Forwards each animation name and loop flag from the walking, vertical and archer animators
    /// to every follower.
    /// </summary>
    void AnimateSpineFollower(string animName, bool loop)
    {
        foreach (SpineAnimationFollower spineFollower in spineFollowers)
        {
            spineFollower.SetAnimation(animName, loop);
        }
    }

	/// <summary>
	/// Returns one box that covers every active child SpriteRenderer, starting from the first and
	/// growing it with Encapsulate. It needs at least one such renderer, because sprites[0] is read
	/// before the loop.
	/// </summary>
	public Bounds GetSpriteBounds() {
		Bounds totalBounds;
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

		totalBounds = sprites[0].bounds;

		for (int i = 1; i < sprites.Length; ++i) {
			Bounds currentBounds = sprites[i].bounds;
			totalBounds.Encapsulate(currentBounds);
		}
		return totalBounds;
	}

    /// <summary>
    /// Order matters. The redirect runs first, so the checks see the redirected state. Both vetoes
    /// run before any side effect. currentState is written only after ProcessNewStateChange, so a
    /// nested request made there (such as RedirectAfterLanding) records its own change first, and
    /// this call then overwrites it. For example, falling to landing to walking ends with
    /// previousState walking and currentState landing.
    /// </summary>
    public void TryStateChange(CharacterStates newState)
    {
        newState = RedirectNewStateIfNeeded(newState);

        // With double jump, a jump while already jumping must not be dropped as a repeat. The
        // jump-count limit in CheckForValidStatePair decides instead.
        if (_canDoubleJump && newState == CharacterStates.jumping)
        {
            // can enter
        }
        else
        {
            if (newState == currentState) //no State change
                return;
        }

        if (CheckIfAbortOnStateCondition(newState))
            return;

        if (!CheckForValidStatePair(newState))
            return;

        ProcessNewStateChange(newState);

        previousState = currentState;
        currentState = newState;
    }

    /// <summary>
    /// Derives the state from physics alone. Vertical motion enabled gives falling; otherwise
    /// moving forward gives walking; otherwise stopped. The result then goes through the normal
    /// checks, so for example falling from stopped is still refused.
    /// </summary>
    public virtual void CalculateCurrentState()
    {
        CharacterStates newState = CharacterStates.stopped;

        if (characterVerticalMoveScript.enabled)
        {
            newState = CharacterStates.falling;
        }
        else if (CharacterIsMovingForward)
        {
            newState = CharacterStates.walking;
        }

        TryStateChange(newState);
    }

	public virtual void AddPowerUp(PoolableObject.Types powerUpType) { }
	public virtual void RemovePowerUp(PoolableObject.Types powerUpType) { }

    /// <summary>
    /// Hook for subclasses to swap the requested state before any check. The base returns the
    /// request unchanged.
    /// </summary>
    protected virtual CharacterStates RedirectNewStateIfNeeded(CharacterStates newState)
    {
        return newState;
    }

    /// <summary>
    /// The base does nothing in any state. Subclasses override this for per-frame work, and
    /// LateUpdate calls it.
    /// </summary>
    protected virtual void OnStateCycle()
    {
        switch (currentState)
        {
            case CharacterStates.stopped:
                break;

            case CharacterStates.walking:
                break;

            case CharacterStates.jumping:
                break;

            case CharacterStates.falling:
                break;

            case CharacterStates.landing:
                break;

            case CharacterStates.damaged:
                break;

            case CharacterStates.dying:
                break;
        }
    }

    /// <summary>
    /// Vetoes transitions by the pair (current, new). Waiting and recovering are allowed from any
    /// state, and so are states with no case here. Dying and falling_to_death block most moves out
    /// of them.
    /// </summary>
    protected virtual bool CheckForValidStatePair(CharacterStates newState)
    {
        bool isValid = true;

        switch (newState)
        {
            case CharacterStates.waiting:
            case CharacterStates.recovering:
                break;

            case CharacterStates.stopped:
                if (currentState == CharacterStates.dying || currentState == CharacterStates.falling_to_death ||
                    currentState == CharacterStates.damaged)
                {
                    isValid = false;
                }
                break;

            case CharacterStates.walking:
                if (currentState == CharacterStates.dying || currentState == CharacterStates.falling_to_death)
                {
                    isValid = false;
                }
                break;

            // Without double jump, a jump is refused while falling, which prevents mid-air jumps.
            // With it, the limit is the counter. For example, walking off a ledge makes _jumpCount
            // 1, one air jump brings it to 2, and a third request is refused.
            case CharacterStates.jumping:
                if (!_canDoubleJump)
                {
                    if (currentState == CharacterStates.falling || currentState == CharacterStates.dying ||
                        currentState == CharacterStates.damaged || currentState == CharacterStates.falling_to_death)
                    {
                        isValid = false;
                    }
                }
                else
                {
                    if (currentState == CharacterStates.dying || currentState == CharacterStates.damaged ||
                        currentState == CharacterStates.falling_to_death || _jumpCount >= 2)
                    {
                        isValid = false;
                    }
                }
                break;

            // Falling from stopped is refused, so only moving or airborne states can start a fall.
            case CharacterStates.falling:
                if (currentState == CharacterStates.dying || currentState == CharacterStates.falling_to_death ||
                    currentState == CharacterStates.damaged || currentState == CharacterStates.stopped)
                {
                    isValid = false;
                }
                break;

            case CharacterStates.landing:
                if (currentState == CharacterStates.dying || currentState == CharacterStates.falling_to_death)
                {
                    isValid = false;
                }
                break;

            case CharacterStates.damaged:
                if (currentState == CharacterStates.dying || currentState == CharacterStates.falling_to_death)
                {
                    isValid = false;
                }
                break;

            case CharacterStates.dying:
                // Dying follows falling_to_death one second after the fall (OnCharacterDeath).
                break;

            case CharacterStates.falling_to_death:
                if (currentState == CharacterStates.dying)
                {
                    isValid = false;
                }
                break;
        }

        return isValid;
    }

    /// <summary>
    /// Vetoes a request from conditions other than the current state: vertical motion, jump
    /// permission and invincibility.
    /// </summary>
    protected virtual bool CheckIfAbortOnStateCondition(CharacterStates newState)
    {
        bool shouldAbort = false;

        switch (newState)
        {
            case CharacterStates.waiting:
                break;

            // Stopped and walking are only allowed once vertical motion is off, so they cannot
            // replace falling mid-air. The landing case turns vertical motion off before
            // redirecting for this reason.
            case CharacterStates.stopped:
                if (characterVerticalMoveScript.enabled)
                {
                    shouldAbort = true;
                }
                break;

            case CharacterStates.walking:
                if (characterVerticalMoveScript.enabled)
                {
                    shouldAbort = true;
                }
                break;

            case CharacterStates.jumping:
                {
                    if (!genericControllerPlayerCanJump)
                    {
                        shouldAbort = true;
                    }
                    else if (!_canDoubleJump)
                    {
                        if (characterVerticalMoveScript.enabled)
                        {
                            shouldAbort = true;
                        }
                    }
                    else
                    {
                        if (characterVerticalMoveScript.enabled && _jumpCount > 2)
                        {
                            shouldAbort = true;
                        }
                    }
                }
                break;

            case CharacterStates.falling:
                break;

            // Landing only makes sense while vertical motion is running. A landing event while
            // already grounded is ignored.
            case CharacterStates.landing:
                if (!characterVerticalMoveScript.enabled)
                {
                    shouldAbort = true;
                }
                break;

            case CharacterStates.damaged:
                if (IsInvincible)
                {
                    shouldAbort = true;
                }
                break;

            case CharacterStates.dying:
                if (IsInvincible)
                {
                    shouldAbort = true;
                }
                break;

            case CharacterStates.falling_to_death:
                break;

            case CharacterStates.recovering:
                break;
        }

        return shouldAbort;
    }

    /// <summary>
    /// Applies the side effects of a change. currentState still holds the old state here.
    /// </summary>
    protected virtual void ProcessNewStateChange(CharacterStates newState)
    {
        switch (newState)
        {
            // Waiting freezes the character on the ground. Vertical motion, damage, damage
            // colliders and landing anticipation are all off, and only ground snapping stays on.
            case CharacterStates.waiting:
                characterVerticalMoveScript.enabled = false;
                characterTakeDamageScript.enabled = false;
                characterTakeDamageScript.DisableColliders();
                characterStayOnGroundScript.enabled = true;
                characterOnDamageScript.enabled = false;
                characterAnticipateGroundContactScript.enabled = false;
                ChangeSpritesLayerToDefault();
                break;

            case CharacterStates.stopped:
                StopCoroutine(SnowStepCoroutine());
                characterTakeDamageScript.enabled = true;
                ChangeSpritesLayerToDefault();
                break;

            // Starting to walk snaps the character back to ground height and turns damage back on.
            // Stopped and walking are the only cases here that enable CharacterTakeDamage.
            case CharacterStates.walking:
                characterWalkingScript.Walk();
                characterStayOnGroundScript.CorrectYPosition();
                StopCoroutine(SnowStepCoroutine());
                StartCoroutine(SnowStepCoroutine());
                characterTakeDamageScript.enabled = true;
                ChangeSpritesLayerToDefault();
                break;

            // The counter goes up before the double-jump limit is checked on the next request. The
            // jump sound comes from the audio pool at local position zero. Ground snapping is
            // turned off so it does not pull the character down while rising.
            case CharacterStates.jumping:
                _jumpCount++;

                // fx
                GameObject jumpSfx = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_jump, false);
                jumpSfx.transform.localPosition = Vector3.zero;
                jumpSfx.GetComponent<SfxLauncher>().Play();

                OnPlayerJumpEvent.Invoke();
                _dashSnowParticles.Stop();
                characterStayOnGroundScript.enabled = false;
                characterAnticipateGroundContactScript.enabled = true;
                if (!characterVerticalMoveScript.enabled)
                    characterVerticalMoveScript.enabled = true;
                characterVerticalMoveScript.Jump();

                // Airborne sorting ignores the ground. For example, index 1 and renderer 2 give
                // 900 + 10 - 2 = 908 in the front-of-platform layer.
                for (int i = 0; i < _meshRenderers.Count; i++)
                {
                    _meshRenderers[i].sortingLayerName = "Characters FrontOfPlatform";
                    _meshRenderers[i].sortingOrder = 900 + characterSelectableScript.index * 10 - i;
                }

                break;

            case CharacterStates.falling:
                // Leaving the ground without jumping still uses one jump, so with double jump only
                // one air jump remains. It is counted only once, and only when coming from walking
                // or landing.
                if (previousState == CharacterStates.walking || previousState == CharacterStates.landing)
                {
                    if (_jumpCount == 0)
                        _jumpCount++;
                }

                characterStayOnGroundScript.enabled = true;
                characterAnticipateGroundContactScript.enabled = true;
                if (!characterVerticalMoveScript.enabled)
                    characterVerticalMoveScript.enabled = true;
                for (int i = 0; i < _meshRenderers.Count; i++)
                {
                    _meshRenderers[i].sortingLayerName = "Characters FrontOfPlatform";
                    _meshRenderers[i].sortingOrder = 900 + characterSelectableScript.index * 10 - i;
                }
                break;

            // Vertical motion must be off before RedirectAfterLanding, or the walking or stopped
            // request would be aborted. The Y correction and lastLandedPosY are taken after the
            // redirect, so they use the ground height the snap settles on.
            case CharacterStates.landing:
                _jumpCount = 0;

                // fx
                GameObject landSfx = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_landing_jump, false);
                landSfx.transform.localPosition = Vector3.zero;
                landSfx.GetComponent<SfxLauncher>().Play();

                characterVerticalMoveScript.enabled = false;
                RedirectAfterLanding();
                characterStayOnGroundScript.CorrectYPosition();
                lastLandedPosY = characterStayOnGroundScript.LastGroundYPos;
                OnCharacterHasLandedEvent.Invoke();
                characterAnticipateGroundContactScript.enabled = false;
                ChangeSpritesLayerToDefault();

                for (int i = 0; i < _meshRenderers.Count; i++)
                {
                    _meshRenderers[i].sortingLayerName = characterStayOnGroundScript.lastSortingLayerNameDetected;
                    // Example: lastSortingOrderDetected 1000, index 1, renderer 0 gives 1000 - 900
                    // - 0 + 10 = 110, as in Start.
                    _meshRenderers[i].sortingOrder = characterStayOnGroundScript.lastSortingOrderDetected - 900 - i + characterSelectableScript.index * 10;
                }

                StopCoroutine(SnowStepCoroutine());
                StartCoroutine(SnowStepCoroutine());
                GameObject fx = PoolManager.Instance.FxPool.GetObjectForType(PoolableObject.Types.Fx_landingSnow, false);
                fx.transform.position = _feetOfTheCharacter.transform.position;
                break;

            // In the tutorial a hit also stops vertical motion and snaps to the ground. After
            // CharacterOnDamage is told about the hit, the character becomes invincible until an
            // InvincibilityCoroutine ends.
            case CharacterStates.damaged:
                if (isInTutorial)
                {
                    characterVerticalMoveScript.AppliedForce = 0;
                    characterVerticalMoveScript.enabled = false;
                    characterStayOnGroundScript.CorrectYPosition();
                    characterAnticipateGroundContactScript.enabled = false;
                }
                OnPlayerTakeDamageEvent.Invoke();
                characterOnDamageScript.enabled = true;
                characterOnDamageScript.OnDamage(isInTutorial);
                
                if (isInTutorial)
                    IsInvincible = true;

                // haptic
                HapticPlugin.PrepareAndPlay(HapticPlugin.Type.Error);
                break;

            // Recovery starts the four-second invincibility blink. It resets Y before moving to
            // reviveXPos, so the new position keeps the reset height. Setting
            // CharacterIsMovingForward to false can send a stopped request while vertical motion
            // is still enabled. Vertical motion is turned off only on the next line, so that
            // request can be aborted.
            case CharacterStates.recovering:
                StartCoroutine(InvincibilityCoroutine());
                characterStayOnGroundScript.enabled = true;
                characterStayOnGroundScript.ResetYPosition();
                this.transform.position = new Vector3(reviveXPos, transform.position.y, 0f);

                ChangeSpritesLayerToDefault();
                for (int i = 0; i < _meshRenderers.Count; i++)
                {
                    _meshRenderers[i].sortingLayerName = characterStayOnGroundScript.lastSortingLayerNameDetected;
                    _meshRenderers[i].sortingOrder = characterStayOnGroundScript.lastSortingOrderDetected - 900 - i + characterSelectableScript.index * 10;
                }

                characterAnticipateGroundContactScript.enabled = false;
                characterOnDamageScript.ShowAliveBody();
                characterOnDamageScript.enabled = false;
                CharacterIsMovingForward = false;
                characterVerticalMoveScript.enabled = false;
                characterTakeDamageScript.enabled = false;
                characterWalkingScript.SetIdle();
                _jumpCount = 0;
                break;

            // Dying only stops vertical motion. Death events are raised by the callers that asked
            // for dying.
            case CharacterStates.dying:
                characterVerticalMoveScript.enabled = false;
                break;

            case CharacterStates.falling_to_death:
                break;
        }
    }

    /// <summary>
    /// Puts the character back to no_state. A locked character has ground snapping and damage
    /// reactions off as well, and is re-locked. An unlocked one is unlocked first, keeps ground
    /// snapping and damage reactions on, and idles. In both cases damage stays off until walking or
    /// stopped turns it on.
    /// </summary>
    protected virtual void ResetToDefaultState()
    {
        if (characterSelectableScript.locked)
        {
			previousState = CharacterStates.no_state;
			currentState = CharacterStates.no_state;

			CharacterIsMovingForward = false;
			characterVerticalMoveScript.enabled = false;
			characterOnDamageScript.enabled = false;
			characterStayOnGroundScript.enabled = false;
			characterTakeDamageScript.enabled = false;

			characterSelectableScript.Lock();
        }
        else
        {
            characterSelectableScript.Unlock();

            previousState = CharacterStates.no_state;
            currentState = CharacterStates.no_state;

            CharacterIsMovingForward = false;
            characterVerticalMoveScript.enabled = false;
            characterOnDamageScript.enabled = true;
            characterStayOnGroundScript.enabled = true;
            characterTakeDamageScript.enabled = false;
            characterWalkingScript.SetIdle();
        }
    }

    protected void OnCharacterLanding()
    {
        TryStateChange(CharacterStates.landing);
    }

    /// <summary>
    /// While descending near the ground, the sprites go back to the Grounds layer. FarFromLanding
    /// moves them to the front only while rising.
    /// </summary>
    protected void OnCharacterAlmostLanding(GameObject character)
    {
        if (!characterVerticalMoveScript.IsMovingUp)
        {
            ChangeSpritesLayerToDefault();
        }
    }

    protected void OnCharacterNotGroundedAnymore(GameObject character)
    {
        TryStateChange(CharacterStates.falling);
    }

    protected void OnCharacterFarFromLanding(GameObject character)
    {
        if (characterVerticalMoveScript.IsMovingUp)
        {
            ChangeSpritesLayerToFront();
        }
    }

    protected void OnCharacterFalling(GameObject character)
    {
        TryStateChange(CharacterStates.falling);
    }

    /// <summary>
    /// Damage is ignored entirely while invincible, before any state request.
    /// </summary>
    protected void OnDamageTaken(GameObject enemy)
    {
        if (!IsInvincible)
        {
            CharacterStates stateBeforeHit = currentState;
            TryStateChange(CharacterStates.damaged);
            // The change can be refused (for example while dying) or be a repeat while already
            // damaged, so hit points and the death type are touched only when the character really
            // entered damaged. In the tutorial no hit point is lost.
            if (!isInTutorial && stateBeforeHit != CharacterStates.damaged && currentState == CharacterStates.damaged)
            {
                // A hit from an object with HazardController is recorded as a spike death and any
                // other hit as an enemy death. The death type is written before TakeDamage, so it
                // is already set if the hit-points-zero listener runs from that call.
                HazardController hazard = enemy.GetComponent<HazardController>();
                if (hazard)
                {
                    deathType = ReviveMenu.DeathType.HitBySpike;
                }
                else
                {
                    deathType = ReviveMenu.DeathType.HitByEnemy;
                }
                characterHitPointsScript.TakeDamage(1, null);

                if (characterReturnDamageToEnemyScript != null && characterReturnDamageToEnemyScript.enabled)
                {
                    characterReturnDamageToEnemyScript.OnEnemyDamageCharacter(enemy);
                }
            }
        }
    }

    /// <summary>
    /// The death type is set even if the state change is refused. The dying events only fire when
    /// falling_to_death was really entered. OnCharacterDeath is scheduled by its method name
    /// through Invoke, so renaming that method stops the delayed call.
    /// </summary>
    protected void OnCharacterFallingToDeath()
    {
        deathType = ReviveMenu.DeathType.FallToDeath;
        TryStateChange(CharacterStates.falling_to_death);
        if (currentState == CharacterStates.falling_to_death)
        {
            OnCharacterIsDying.Invoke();
            Invoke("OnCharacterDeath", 1f);
        }
    }

    /// <summary>
    /// The event check reads currentState rather than the result of the request. If the character
    /// was already dying, the request returns as a repeat, but OnCharacterIsDead still fires. This
    /// is how the end of the damage animation completes a death that started when hit points
    /// reached zero.
    /// </summary>
    protected void OnCharacterDeath()
    {
        TryStateChange(CharacterStates.dying);
        if (currentState == CharacterStates.dying)
        {
            OnCharacterIsDead.Invoke();
        }
    }

    protected void OnDamageAnimationEnded()
    {
        OnCharacterDeath();
    }

    /// <summary>
    /// Only the dying event is raised here. OnCharacterIsDead comes later, when the damage
    /// animation ends. Dying is refused while invincible.
    /// </summary>
    protected void OnCharacterHitPointsReachZero(ScoringModel.ActionScoringData actionScoringData)
    {
        TryStateChange(CharacterStates.dying);
        if (currentState == CharacterStates.dying)
        {
            OnCharacterIsDying.Invoke();
        }
    }

    /// <summary>
    /// Called from inside the landing case, so the walking or stopped change is recorded before
    /// landing overwrites currentState.
    /// </summary>
    protected void RedirectAfterLanding()
    {
        CharacterStates nextState;

        if (CharacterIsMovingForward)
        {
            nextState = CharacterStates.walking;
        }
        else
        {
            nextState = CharacterStates.stopped;
        }

        TryStateChange(nextState);
    }

    /// <summary>
    /// A character taken from or returned to the pool starts from the default state again.
    /// </summary>
    protected void OnObjectPooled()
    {
        ResetToDefaultState();
    }

    /// <summary>
    /// Moves every active child sprite, not the mesh renderers, to the front layer.
    /// </summary>
    protected void ChangeSpritesLayerToFront()
    {	
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer s in sprites) {
			s.sortingLayerName = "Character Front";
		}
    }

    protected void ChangeSpritesLayerToDefault()
    {	
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer s in sprites) {
			s.sortingLayerName = "Grounds";
		}
    }

    void OnSelectionChanged()
    {
        OnCharacterSelectionChangedEvent.Invoke();
    }

    void OnPlayerEnterDarkZone()
    {
        OnPlayerEnterDarkZoneEvent.Invoke();
    }

    void OnPlayerQuitDarkZone()
    {
        OnPlayerQuitDarkZoneEvent.Invoke();
    }

    /// <summary>
    /// Clears the dark-zone flag directly. No quit event is raised.
    /// </summary>
    public void SetPlayerOutofDarkZone()
    {
        characterEnterDarkZoneScript.isInDarkZone = false;
    }

    /// <summary>
    /// combo effect is not null-checked, so a ComboEffectOnPlayer component must be present before
    /// multipliers change.
    /// </summary>
    public void OnMultiplierChanged(int multiplier)
    {
        comboEffectOnPlayerScript.ChangeFlameEffect(multiplier);
    }

    public void SetIsInTutorial(bool active)
    {
        isInTutorial = active;
    }

    /// <summary>
    /// Blinks the mesh renderers for four seconds of frame time. Each renderer is toggled when the
    /// accumulated frame time passes 0.1 s. At 60 frames per second that takes 7 frames (about
    /// 0.117 s), because 6 frames reach exactly 0.1 and are not greater. At the end all renderers
    /// are shown, invincibility and input are restored, and RecoverFinishEvent is invoked.
    /// </summary>
    IEnumerator InvincibilityCoroutine()
    {
        IsInvincible = true;
        SetInputEvent.Invoke(false);
        float time = 4;
        float blinkCounter = 0f;
        float blinkReset = .1f;
        while (time > 0)
        {
            blinkCounter += Time.deltaTime;
            if (blinkCounter > blinkReset)
            {
                blinkCounter = 0f;
                foreach (MeshRenderer mr in _meshRenderers)
                {
                    mr.enabled = !mr.enabled;
                }
            }
            time -= Time.deltaTime;
            yield return 0;
        }
        foreach (MeshRenderer mr in _meshRenderers)
        {
            mr.enabled = true;
        }
        IsInvincible = false;
        SetInputEvent.Invoke(true);
        RecoverFinishEvent.Invoke();
    }

    /// <summary>
    /// The only public entry to recovery. It is allowed from any state, since recovering is neither
    /// vetoed nor aborted here.
    /// </summary>
    public void Recover()
    {
        TryStateChange(CharacterStates.recovering);
    }

    /// <summary>
    /// Waits 0.3 s, then keeps polling every 0.41 s for as long as the dash snow particles emit.
    /// </summary>
    IEnumerator SnowStepCoroutine()
    {
        yield return new WaitForSeconds(0.3f);

        while (_dashSnowParticles.emission.enabled)
        {
            yield return new WaitForSeconds(0.41f);
        }
    }
}
