/*
 * Runs the archer's bow as a small state machine and connects the bow, animation,
 * trajectory-prediction and movement components on the same object. The bow script's draw and
 * release events call TryStateChange, and that method filters each request before running its side
 * effects. FixedUpdate then does the per-state work: only the drawing state acts, by aiming the
 * upper body and drawing the predicted path. A release raises NeedResetToDefaultState after
 * minDelayBetweenShots seconds. It also restarts a quick-shot timer, which Update counts down at
 * bullet-time speed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class ArcherBowStateController : MonoBehaviour
{
    //Events
    [HideInInspector]
    public UnityEvent OnProjectileFiredEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnProjectileLostEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent NeedResetToDefaultState = new UnityEvent();

    [SerializeField]
    private ArcherTrajectoryPrediction archerTrajectoryPredictionScript;

    private GenericCharacterStateController genericCharacterStateController;
    /// <summary>
    /// Set to quickShotTimer on each release and reduced every frame in Update; while it is still
    /// above zero, the next release passes true as the last argument of ArcherReleaseBow.
    /// </summary>
    private float _currentQuickShotTimer = 0;
    /// <summary>
    /// Counts releases made while jumping or falling; entering stopped or walking clears it, and so
    /// does a walk request during drawing. The second shot in the same jump makes it 2, so the
    /// check "&gt; 1" turns true.
    /// </summary>
    private int _sameJumpShotCount = 0;

	//Scripts
	private ArcherBowStateController.ArcherBowState previousState;
	private ArcherBowStateController.ArcherBowState currentState;
	private ArcherDualAnimation archerDualAnimationScript;
	private ArcherBowScript archerBowScript;

	//Scripts
	private CharacterWalking characterWalkingScript;
	private CharacterVerticalMove characterVerticalMoveScript;

	//Move
	private bool isCharacterMovingForward = false;
	
	//Shooting
	[SerializeField]
	private float _walkAnimationAfterShootDelay = 0.2f;

	private bool _isMultipleShotActive = false;
    private bool archerPlayerCanInputTouch;
    private bool archerPlayerCanShoot;

    /// <summary>
    /// Cached so the delay coroutine does not allocate a new wait object on every release.
    /// </summary>
    private WaitForSeconds _upperWalkAnimationDelay;

    public bool IsInAir
    {
        get
        {
            // True only for the jumping and falling states of the generic controller; the release
            // step reads it both for the jump shot count and for ArcherReleaseBow.
            return genericCharacterStateController.currentState == GenericCharacterStateController.CharacterStates.jumping || genericCharacterStateController.currentState == GenericCharacterStateController.CharacterStates.falling;
        }
    }

    public bool IsMultipleShotActive
    {
        get
        {
            return _isMultipleShotActive;
        }

        // Keeps the flag in step on the bow script and the trajectory predictor, so both see the
        // same value without waiting for the next draw.
        set
        {
            _isMultipleShotActive = value;
            archerBowScript.IsMultipleShotActive = _isMultipleShotActive;
            archerTrajectoryPredictionScript.IsMultipleShotActive = _isMultipleShotActive;
        }
    }
    
    /// <summary>
    /// Set from outside and read only here, when drawing starts, to pass it to the trajectory
    /// predictor.
    /// </summary>
    public bool IsGuidedShotActive { private get; set; }

    /// <summary>
    /// Read only when a release is processed and passed on to ArcherReleaseBow.
    /// </summary>
    public bool IsTntShotActive { private get; set; }

    public bool ArcherPlayerCanInputTouch
    {
        get
        {
            return archerPlayerCanInputTouch;
        }

        // The value is copied onto the bow script so that it can gate touch input itself.
        set
        {
            archerPlayerCanInputTouch = value;
            archerBowScript.bowPlayerCanInputTouch = value;
        }
    }

    public bool ArcherPlayerCanShoot
    {
        get
        {
            return archerPlayerCanShoot;
        }

        // The value is copied onto the bow script, which holds its own copy.
        set
        {
            archerPlayerCanShoot = value;
            archerBowScript.bowPlayerCanShoot = value;
        }
    }

    /// <summary>
    /// The order matters: ProcessNewStateChange runs while currentState still holds the state being
    /// left, and the walking branch depends on that, so the assignments must stay after it.
    /// </summary>
    public void TryStateChange(ArcherBowStateController.ArcherBowState newState)
	{
		if (newState == currentState)
		{
			return;
		}

        /// Will return true if we can not change the state. For example, if the player is releasing the bow, then we cannot draw it.
        if (CheckIfAbortOnStateCondition(newState))
		{
			return;
		}

        /// Will return true if our previous state was required before going to current state. Otherwise would returns false
        if (!CheckForValidStatePair(newState))
        {
			return;
		}

		ProcessNewStateChange(newState);
		previousState = currentState;
		currentState = newState;
	}

    /// <summary>
    /// The components are looked up on the same GameObject. archerTrajectoryPredictionScript must
    /// be assigned in the Inspector, because it is used without a null check.
    /// </summary>
    protected void Awake()
    {
        genericCharacterStateController = GetComponent<GenericCharacterStateController>();
        archerDualAnimationScript = GetComponent<ArcherDualAnimation>();
        archerBowScript = GetComponent<ArcherBowScript>();
        archerBowScript.OnTryDrawingBowEvent.AddListener(TryDrawBow);
        archerBowScript.OnTryReleasingBowEvent.AddListener(TryReleaseBow);
        archerBowScript.OnArrowFiredEvent.AddListener(OnProjectileFired);
        archerBowScript.OnArrowLostEvent.AddListener(OnProjectileLost);

        characterWalkingScript = GetComponent<CharacterWalking>();
		characterVerticalMoveScript = GetComponent<CharacterVerticalMove>();

        _upperWalkAnimationDelay = new WaitForSeconds(_walkAnimationAfterShootDelay);
	}

    private void TryDrawBow()
    {
        TryStateChange(ArcherBowState.bow_drawing);
    }

    private void TryReleaseBow()
    {
        TryStateChange(ArcherBowState.bow_releasing);
    }

    /// <summary>
    /// Sets both fields directly, with no side effects, so any state can follow, including a fresh
    /// draw after a release.
    /// </summary>
    public void ResetToDefaultState()
    {
        previousState = ArcherBowState.bow_no_state;
        currentState = ArcherBowState.bow_no_state;
    }

    private void Update()
    {
        // The countdown stops once the timer goes below zero, so it rests at a small negative
        // value; the release check uses "> 0", which treats that value as expired.
        if (_currentQuickShotTimer >= 0.0f)
            _currentQuickShotTimer -= Time.deltaTime * GamePlayVariables.Instance.CurrentBulletTimeCoef;
    }

    /// <summary>
    /// Per-state work runs at the physics rate, so aim tracking updates with FixedUpdate.
    /// </summary>
    private void FixedUpdate()
	{
		OnStateCycle();
	}

	/// <summary>
	/// stateCount_ marks the number of states and is not handled by any switch below.
	/// </summary>
	public enum ArcherBowState
	{
		bow_no_state = 0,
		bow_stopped = 1,
		bow_walking = 2,
		bow_in_air = 3,
		bow_drawing = 4,
		bow_releasing = 5,
		bow_dying = 6,
		bow_recovering = 7,
		stateCount_ = 8
	}

	private void OnStateCycle()
	{
		switch (currentState)
		{
			case ArcherBowStateController.ArcherBowState.bow_stopped:
				break;
			case ArcherBowStateController.ArcherBowState.bow_walking:
				break;
			case ArcherBowStateController.ArcherBowState.bow_in_air:
				break;
			case ArcherBowStateController.ArcherBowState.bow_drawing:
                // Follow touch when aiming
				archerDualAnimationScript.ArcherUpperBodyOrientation(archerTrajectoryPredictionScript.arrowVector);
                /// Draw the prediction trajectory
                archerTrajectoryPredictionScript.DrawPredictionTrajectories(GamePlayVariables.Instance.forceMultiplier,
                                                                            GamePlayVariables.Instance.maxBowForce, 
                                                                            GamePlayVariables.Instance.projectileGravityMultiplier, 
                                                                            GamePlayVariables.Instance.arrowLaunchOffset.x, 
                                                                            GamePlayVariables.Instance.arrowLaunchOffset.y);
                break;
			case ArcherBowStateController.ArcherBowState.bow_releasing:
				break;
			case ArcherBowStateController.ArcherBowState.bow_dying:
				break;
			case ArcherBowStateController.ArcherBowState.bow_recovering:
				break;
		}
	}

	/// <summary>
	/// Rejects these changes: from drawing to walking, stopped or in air; from dying to anything
	/// but recovering; and into releasing from anything but drawing. For example, drawing to
	/// releasing is accepted, while walking to releasing is refused.
	/// </summary>
	private bool CheckForValidStatePair(ArcherBowState newState)
	{
		bool isValid = true;
		switch (currentState)
		{
			case ArcherBowStateController.ArcherBowState.bow_drawing:
                if (newState == ArcherBowStateController.ArcherBowState.bow_walking)
                {
                    _sameJumpShotCount = 0;
                    isValid = false;
                }

				if (newState == ArcherBowStateController.ArcherBowState.bow_stopped ||
                    newState == ArcherBowStateController.ArcherBowState.bow_in_air)
				{
					isValid = false;
				}
                break;
			case ArcherBowStateController.ArcherBowState.bow_dying:
				if (newState != ArcherBowStateController.ArcherBowState.bow_recovering)
					isValid = false;
				break;
		}


		switch (newState)
		{
			case ArcherBowStateController.ArcherBowState.bow_stopped:
				if (currentState == ArcherBowStateController.ArcherBowState.bow_drawing)
					isValid = false;
				break;
			case ArcherBowStateController.ArcherBowState.bow_walking:
				if (currentState == ArcherBowStateController.ArcherBowState.bow_drawing)
				{
                    // The character keeps moving even though the bow stays in the drawing state.
                    characterWalkingScript.Walk();
                    isValid = false;
				}
				break;
            case ArcherBowStateController.ArcherBowState.bow_drawing:
                break;
			case ArcherBowStateController.ArcherBowState.bow_releasing:
				if (currentState != ArcherBowStateController.ArcherBowState.bow_drawing)
					isValid = false;
				break;
			case ArcherBowStateController.ArcherBowState.bow_dying:
				break;
			case ArcherBowStateController.ArcherBowState.bow_in_air:
				if (currentState == ArcherBowStateController.ArcherBowState.bow_drawing)
					isValid = false;
				break;
		}
		return isValid;
	}

	/// <summary>
	/// The only abort case is a draw request while a release is under way.
	/// </summary>
	private bool CheckIfAbortOnStateCondition(ArcherBowState newState)
	{
		return currentState == ArcherBowStateController.ArcherBowState.bow_releasing
			&& newState == ArcherBowStateController.ArcherBowState.bow_drawing;
	}

	/// <summary>
	/// currentState here is still the state being left, because TryStateChange updates it
	/// afterwards.
	/// </summary>
	private void ProcessNewStateChange(ArcherBowState newState)
	{
		switch (newState)
		{
			case ArcherBowStateController.ArcherBowState.bow_stopped:
				archerBowScript.drawing = false;
                characterVerticalMoveScript.isDrawing = false;
                archerTrajectoryPredictionScript.enabled = false;
                archerDualAnimationScript.StopBothPart();
                archerDualAnimationScript.ResetBodyOrientation();
                isCharacterMovingForward = false;
                _sameJumpShotCount = 0;
                break;
			case ArcherBowStateController.ArcherBowState.bow_walking:
                archerBowScript.drawing = false;
                characterVerticalMoveScript.isDrawing = false;
                archerTrajectoryPredictionScript.enabled = false;
                // When coming straight from a release, the upper-body walk is delayed so the
                // release animation can play; the coroutine checks the state again before applying
                // it.
                if (currentState != ArcherBowStateController.ArcherBowState.bow_releasing)
                {
                    archerDualAnimationScript.ResetBodyOrientation();
                    archerDualAnimationScript.WalkBothPart();
                }
                else
                {
                    StartCoroutine(BowWalkAnimationDelayCoroutine());
                }
                isCharacterMovingForward = true;
                _sameJumpShotCount = 0;
                break;
			case ArcherBowStateController.ArcherBowState.bow_drawing:
                characterVerticalMoveScript.isDrawing = true;
				// The shot flags are copied at the moment drawing starts, along with the drag
				// start point, before the predictor is enabled.
				archerBowScript.IsMultipleShotActive = IsMultipleShotActive;
				archerBowScript.drawing = true;
                archerTrajectoryPredictionScript.SetTrajectoryStartDragPoint();
                archerTrajectoryPredictionScript.IsMultipleShotActive = IsMultipleShotActive;
                archerTrajectoryPredictionScript.IsGuidedShotActive = IsGuidedShotActive;
                archerTrajectoryPredictionScript.enabled = true;
				archerDualAnimationScript.AnimationArcherDraw();

                // The pooled sound object is placed at local zero before playing.
                GameObject sfxBend = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_bend_bow, false);
                sfxBend.transform.localPosition = Vector3.zero;
                sfxBend.GetComponent<SfxLauncher>().Play();
                break;
			case ArcherBowStateController.ArcherBowState.bow_releasing:
                // Counted before the release call, so the second airborne shot already sees a
                // count of 2.
                if (IsInAir)
                {
                    _sameJumpShotCount++;
                }
				archerBowScript.drawing = false;
                characterVerticalMoveScript.isDrawing = false;

                archerDualAnimationScript.AnimationArcherRelease();
				
                // The last argument is true while the quick-shot window is open, or from the
                // second shot of the same jump onward.
                archerBowScript.ArcherReleaseBow(archerTrajectoryPredictionScript.arrowVector, 
                                                archerTrajectoryPredictionScript.startDragPoint,
                                                archerTrajectoryPredictionScript.currentDragPoint,
                                                GamePlayVariables.Instance.forceMultiplier, 
                                                GamePlayVariables.Instance.maxBowForce, 
                                                GamePlayVariables.Instance.projectileGravityMultiplier, 
                                                GamePlayVariables.Instance.arrowLaunchOffset.x, 
                                                GamePlayVariables.Instance.arrowLaunchOffset.y,
                                                IsInAir,
                                                IsTntShotActive,
                                                _currentQuickShotTimer > 0 || _sameJumpShotCount > 1);

                archerTrajectoryPredictionScript.enabled = false;
                // Invoke finds the method by its name string, so renaming
                // OnBowReleasedAnimationEnded would silently stop the reset event from firing.
                Invoke("OnBowReleasedAnimationEnded", GamePlayVariables.Instance.minDelayBetweenShots);

                // The timer is restarted after the release call, so this shot was judged by the
                // previous window.
                _currentQuickShotTimer = GamePlayVariables.Instance.quickShotTimer;
                break;
			case ArcherBowStateController.ArcherBowState.bow_dying:
				archerBowScript.drawing = false;
                characterVerticalMoveScript.isDrawing = false;
                archerTrajectoryPredictionScript.enabled = false;
                archerDualAnimationScript.ResetBodyOrientation();
                break;
			case ArcherBowStateController.ArcherBowState.bow_in_air:
				break;
			case ArcherBowStateController.ArcherBowState.bow_recovering:
				break;
		}
	}

    /// <summary>
    /// Waits the configured delay, then applies the walk animation only if the state is still
    /// walking.
    /// </summary>
    private IEnumerator BowWalkAnimationDelayCoroutine()
    {
        yield return _upperWalkAnimationDelay;

        if (currentState == ArcherBowState.bow_walking)
        {
            archerDualAnimationScript.WalkBothPart();
            archerDualAnimationScript.ResetBodyOrientation();
        }
    }

    private void OnBowReleasedAnimationEnded()
    {
        NeedResetToDefaultState.Invoke();
    }

    private void OnProjectileFired()
    {
        OnProjectileFiredEvent.Invoke();
    }

    private void OnProjectileLost()
    {
        OnProjectileLostEvent.Invoke();
    }

    /// <summary>
    /// Bypasses TryStateChange, because CheckForValidStatePair refuses drawing to walking. Because
    /// currentState is set before ProcessNewStateChange, the walking branch sees walking rather
    /// than releasing and starts the walk animation at once.
    /// </summary>
    public void TryReleaseAim()
    {
        if (currentState == ArcherBowState.bow_drawing)
        {
            previousState = currentState;
            currentState = ArcherBowState.bow_walking;
            ProcessNewStateChange(ArcherBowState.bow_walking);
        }
    }

    /// <summary>
    /// Passes the call straight to the bow script.
    /// </summary>
    public void DeleteAllArrow()
    {
        archerBowScript.DeleteAllArrow();
    }

}
