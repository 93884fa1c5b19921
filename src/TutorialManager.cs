/*
 * Runs the tutorial as a fixed sequence of Phases. Each UpdateTutorialPhase call adds one to
 * currentTutorialPhase, informs the brick spawner and animator, and runs that phase's setup. A
 * phase can advance from several sources: the Next button, the arrow and jump counters, the end of
 * the tutorial bird's death animation, the spike coming round without a hit, or the skip button.
 * The player's touch, jump and shoot abilities are switched through the SetPlayerCan events, and
 * coroutines delay when the Next button reappears.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.EventSystems;

public class TutorialManager : MonoBehaviour
{
	[HideInInspector]
	public int currentTutorialPhase;

	[SerializeField] private GameObject _canvasTutoTVOS;
	[SerializeField] private GameObject _canvasTuto;
	[SerializeField] private GameObject spikeTutoPrefab;
	[SerializeField] private TutorialBrickSpawner _tutorialBrickSpawnerScript;
	[SerializeField] private AudioSource _clickSfx;
	[SerializeField] private AudioSource _deathSFX;
	public TouchFeedback touchFeedback;




	[Header("Mobile")]
	[SerializeField] private Animator _tutorialAnimator;
	[SerializeField] private Animator _arrowIconsAnimator;
	[SerializeField] private Animator _jumpIconsAnimator;
	[SerializeField] private Animator _touchIconAnimator;
	[SerializeField] private Animator _leftTouchIconAnimator;
	//loops animator on top right and top left
	[SerializeField] private Animator _leftLoopAnimator;
	[SerializeField] private Animator _rightLoopAnimator;

    [SerializeField] private Button _nextButton;
	[SerializeField] private Button _skipButton;

	[Header("TVOS")]
	[SerializeField] private Animator _tutorialAnimatorTVOS;
	[SerializeField] private Animator _arrowIconsAnimatorTVOS;
	[SerializeField] private Animator _jumpIconsAnimatorTVOS;
	[SerializeField] private Animator _touchIconAnimatorTVOS;
	[SerializeField] private Button _nextButtonTVOS;
	[SerializeField] private Button _skipButtonTVOS;

    private HudColorManager _hudColorManager;
    private GameObject _spike;
    private GameObject _tutoEnemy;
    /// <summary>
    /// OntakeDamageOnTutorial sets this flag and every phase change clears it. While it is set,
    /// Click runs recovery instead of advancing, and the spike's next reset does not count as
    /// passed.
    /// </summary>
    private bool _playerTakeDamageOnTuto;
    /// <summary>
    /// The phase advances only when these counters reach exactly 2 jumps or 3 arrows.
    /// </summary>
    private int _jumpCount;
    private int _arrowCount;

    /// <summary>
    /// True from START until JUMPED_OVER_OBSTACLE or a skip; tutorial elements respawn only while
    /// it is true.
    /// </summary>
    public bool InTutorial { get; private set; }

	[HideInInspector]
    public BoolUnityEvent SetPlayerCanTouchEvent = new BoolUnityEvent();

	[HideInInspector]
    public BoolUnityEvent SetPlayerCanShootEvent = new BoolUnityEvent();

	[HideInInspector]
    public BoolUnityEvent SetPlayerCanJumpEvent = new BoolUnityEvent();

	[HideInInspector]
    public UnityEvent OnPlayerRecoverEvent = new UnityEvent();

	[HideInInspector]
    public UnityEvent OnArrowShotEvent = new UnityEvent();

	[HideInInspector]
	public UnityEvent OnJumpShotEvent = new UnityEvent();

	[HideInInspector]
    public UnityEvent OnTutorialDone = new UnityEvent();

    private void Awake()
    {
        // Only the mobile canvas is used: the TVOS canvas is destroyed at startup, and the mobile
        // one stays hidden until EnableCanvasTuto.
        Destroy(_canvasTutoTVOS);
		_canvasTutoTVOS = null;
        _canvasTuto.SetActive(false);
    }

    void Start()
    {
        InTutorial = false;
        _hudColorManager = GetComponent<HudColorManager>();

        _nextButton.onClick.AddListener(Click);
        _skipButton.onClick.AddListener(ClickOnSkip);
        
    }

    public void EnableCanvasTuto()
    {
        _canvasTuto.SetActive(true);
    }

    /// <summary>
    /// Normally this advances one phase and gives touch control back. After a hit it replays the
    /// animator and raises recovery instead, leaving the phase unchanged.
    /// </summary>
    public void Click()
    {
        _skipButton.enabled = true;
        _nextButton.gameObject.SetActive(false);
        _touchIconAnimator.SetTrigger("Hide");
        _leftTouchIconAnimator.SetTrigger("Hide");

        _clickSfx.Play();
        if (!_playerTakeDamageOnTuto)
        {
            UpdateTutorialPhase();
            SetPlayerCanTouchEvent.Invoke(true);

        }
        else
        {
            _tutorialAnimator.SetTrigger("Next");
            PlayerRecover();

        }


    }

    /// <summary>
    /// Gives the Next button UI focus, but only while its component is enabled.
    /// </summary>
    public void SetButtonHighlight()
    {
        if(_nextButton.enabled)
             _nextButton.Select();
    }

    void ClickOnSkip()
    {

        InTutorial = false;
        _skipButton.GetComponent<Animator>().SetTrigger("Clicked");
        _arrowIconsAnimator.SetTrigger("Hide");
        _jumpIconsAnimator.SetTrigger("Hide");
        _touchIconAnimator.SetTrigger("Hide");
		_leftTouchIconAnimator.SetTrigger("Hide");

        // Removing listeners first keeps pending arrow or jump counts, or the bird's death, from
        // advancing phases after the skip; the jump feedback stops with them.
        OnJumpShotEvent.RemoveAllListeners();
        OnArrowShotEvent.RemoveAllListeners();
        InputManager.OnActionKeyPressed.RemoveListener(ShowJumpFeedBack);
        if (_tutoEnemy != null)
            _tutoEnemy.GetComponent<EnemyOnDamage>().OnDeathAnimationEnded.RemoveListener(UpdateTutorialPhase);
		touchFeedback.SetActive(GamePlayVariables.Instance.ShootHelperEnable);

        // Stopping all coroutines cancels pending delayed phase steps and button activations, so
        // none of them fires after the tutorial has ended.
        StopAllCoroutines();
        // Setting the phase to JUMPED_OVER_OBSTACLE and then adding one lands on END, which
        // restores every control and raises OnTutorialDone.
        currentTutorialPhase = (int)Phases.JUMPED_OVER_OBSTACLE;
        UpdateTutorialPhase();
        _skipButton.interactable = false;
		_tutorialAnimator.SetTrigger("Skip");

    }

    public void UpdateTutorialPhase()
    {
        currentTutorialPhase++;

        // The spawner and animator receive the new phase before its setup runs. Clearing the hit
        // flag means each phase starts with no recovery pending.
        _tutorialBrickSpawnerScript.SetPhase(currentTutorialPhase);

        _tutorialAnimator.SetInteger("phase", currentTutorialPhase);
        _tutorialAnimator.SetTrigger("Next");
        _playerTakeDamageOnTuto = false;


        switch ((Phases)currentTutorialPhase)
        {
            // When currentTutorialPhase was 0, this is the first phase reached. Only touch is
            // allowed here, because jumping and shooting are switched off; the Next button appears
            // after one second.
            case Phases.START:
                {
                     AnalyticsManager.NewDesignEvent("Tutorial:Start");
                    InTutorial = true;
                    StartCoroutine(DelayActivationButtonCoroutine(1f));
					_skipButton.interactable = true;
                    SetPlayerCanJumpEvent.Invoke(false);
                    SetPlayerCanShootEvent.Invoke(false);
				}
                break;
            case Phases.RUNNING:
                {
                    _rightLoopAnimator.SetTrigger("Start");
                    StartCoroutine(DelayActivationButtonCoroutine(1f));
                    _hudColorManager.ChangeHudColor(true);
				}
                break;
			
            // Each arrow shot now reaches CountArrow, which advances the phase after three shots.
            case Phases.ARROW_TEST_START:
                {
                      AnalyticsManager.NewDesignEvent("Tutorial:ArrowTestStart");
                    SetPlayerCanShootEvent.Invoke(true);
                    touchFeedback.SetActive(true);
                    _arrowIconsAnimator.SetTrigger("Show");
                    OnArrowShotEvent.AddListener(CountArrow);
				}
                break;
            case Phases.ARROWS_SHOTS:
                {
                      AnalyticsManager.NewDesignEvent("Tutorial:ArrowsShots");
                    _arrowIconsAnimator.SetTrigger("Hide");
                    OnArrowShotEvent.RemoveAllListeners();
                    // The bird comes from the enemy pool, receives a mover so it scrolls and
                    // respawns, and is enlarged 1.6 times. When its death animation ends, the
                    // phase advances first and KillEnemy then returns the bird to the pool, in the
                    // order the listeners were added.
                    _tutoEnemy = PoolManager.Instance.SpawnableElementPool.GetObjectForType(PoolableObject.Types.Enemy_Flying_Bird, false);
                    _tutoEnemy.AddComponent<TutorialElementMoveAndQuickRespawn>();
                    _tutoEnemy.GetComponent<TutorialElementMoveAndQuickRespawn>().SetManager(this);
                    _tutoEnemy.transform.position = new Vector3(30f, 6f, 1);
                    _tutoEnemy.transform.localScale *= 1.6f;
                    _tutoEnemy.GetComponent<EnemyOnDamage>().OnDeathAnimationEnded.AddListener(UpdateTutorialPhase);
                    _tutoEnemy.GetComponent<EnemyOnDamage>().OnDeathAnimationEnded.AddListener(KillEnemy);
                }
                break;
            // In this phase the Next button waits three seconds before it reappears.
            case Phases.ENEMY_KILLED:
                {
                     AnalyticsManager.NewDesignEvent("Tutorial:EnnemyKilled");
                    _hudColorManager.ChangeHudColor(false);
                    _leftLoopAnimator.SetTrigger("Start");
                    touchFeedback.SetActive(false);
                    StartCoroutine(DelayActivationButtonCoroutine(3f));
                }
                break;
            // Each jump now reaches JumpCount, which advances the phase after two jumps, and each
            // action key press shows touch feedback where the tap started.
            case Phases.JUMP_TEST_START:
                {
                    AnalyticsManager.NewDesignEvent("Tutorial:JumpTestStart");
                    touchFeedback.SetActive(true);
                    SetPlayerCanJumpEvent.Invoke(true);
                    _jumpIconsAnimator.SetTrigger("Show");
                    OnJumpShotEvent.AddListener(JumpCount);
                    InputManager.OnActionKeyPressed.AddListener(ShowJumpFeedBack);
                }
                break;
            case Phases.JUMP_TEST_DONE:
                {
                     AnalyticsManager.NewDesignEvent("Tutorial:TestJumpsDone");
                    _jumpIconsAnimator.SetTrigger("Hide");
                    OnJumpShotEvent.RemoveListener(JumpCount);
					// The spike gets a wider limit of -30, so it travels further left before
					// wrapping, and each wrap checks whether the player cleared it.
					_spike = Instantiate(spikeTutoPrefab);
					var spikeMover = _spike.AddComponent<TutorialElementMoveAndQuickRespawn>();
					spikeMover.SetManager(this);
					spikeMover.limitPosX = -30f;
					spikeMover.OnResetEvent.AddListener(CheckIfSpikePassed);
					_spike.transform.position = new Vector3(30, -1f, 1);

                }
                break;
            // This ends the interactive part. InTutorial becomes false, so tutorial elements are
            // destroyed instead of respawned once off screen; touch is switched off and the Next
            // button returns after 1.5 seconds.
            case Phases.JUMPED_OVER_OBSTACLE:
                {
		          InputManager.OnActionKeyPressed.RemoveListener(ShowJumpFeedBack);
                AnalyticsManager.NewDesignEvent("Tutorial:JumpedOverObstacle");
					InTutorial = false;
					_skipButton.interactable = false;
					SetPlayerCanTouchEvent.Invoke(false);
                    StartCoroutine(DelayActivationButtonCoroutine(1.5f));
				}
                break;
            // Every ability is switched back on and touch feedback follows the shoot-helper
            // setting. The canvas hides itself five seconds later.
            case Phases.END:
                {
                    AnalyticsManager.NewDesignEvent("Tutorial:Ended");
					_skipButton.interactable = false;
                    _hudColorManager.ChangeHudColor(false);
					touchFeedback.SetActive(GamePlayVariables.Instance.ShootHelperEnable);
					SetPlayerCanTouchEvent.Invoke(true);
                    SetPlayerCanShootEvent.Invoke(true);
                    SetPlayerCanJumpEvent.Invoke(true);
                    StartCoroutine(DelayDisableGameObject());
                    TutorialFinished();
				}
                break;
        }
    }

    /// <summary>
    /// Before pooling, this undoes the tutorial changes to the bird: its scale goes to one, its
    /// listeners and mover are removed, so a reused bird carries none of them.
    /// </summary>
    void KillEnemy()
    {
        _tutoEnemy.transform.localScale = Vector3.one;
        _tutoEnemy.GetComponent<EnemyOnDamage>().OnDeathAnimationEnded.RemoveListener(UpdateTutorialPhase);
        _tutoEnemy.GetComponent<EnemyOnDamage>().OnDeathAnimationEnded.RemoveListener(KillEnemy);
        Destroy(_tutoEnemy.GetComponent<TutorialElementMoveAndQuickRespawn>());
        PoolManager.Instance.SpawnableElementPool.PoolObject(_tutoEnemy);
    }

    void PlayerRecover()
    {
        OnPlayerRecoverEvent.Invoke();
    }


    /// <summary>
    /// Runs each time the spike wraps. If the player was hit during that pass, the flag is used up
    /// and the spike comes round again; otherwise the spike is hidden and the phase advances.
    /// </summary>
    void CheckIfSpikePassed()
    {
        if (_playerTakeDamageOnTuto)
            _playerTakeDamageOnTuto = false;
        else
        {
            _spike.SetActive(false);
            UpdateTutorialPhase();
        }
    }

    void CountArrow()
    {
        _arrowCount++;
        _arrowIconsAnimator.SetInteger("validated", _arrowCount);
        // Only the third shot starts the delayed advance; any later count cannot trigger it again.
        if (_arrowCount == 3)
            StartCoroutine(DelayUpdatePhaseCoroutine(1.5f));
    }

    void ShowJumpFeedBack()
    {
		touchFeedback.ShowTouchFeedback(InputManager.StartTapPosRaw);
    }

    void JumpCount()
    {
        _jumpCount++;
        _jumpIconsAnimator.SetInteger("validated", _jumpCount);
        // Only the second jump starts the advance two seconds later; JUMP_TEST_DONE then removes
        // this listener.
        if (_jumpCount == 2)
            StartCoroutine(DelayUpdatePhaseCoroutine(2f));
    }

    /// <summary>
    /// Touch and skip are blocked, and the Next button returns after 1.5 seconds; pressing it then
    /// takes the recovery branch in Click. Skip comes back through OnRecoverFinished.
    /// </summary>
    public void OntakeDamageOnTutorial()
    {
        _deathSFX.Play();
        SetPlayerCanTouchEvent.Invoke(false);
        _tutorialAnimator.SetTrigger("Hit");
        _playerTakeDamageOnTuto = true;
		_skipButton.interactable = false;
        StartCoroutine(DelayActivationButtonCoroutine(1.5f));
    }

    /// <summary>
    /// Pauses the tutorial movers along with the world. The component check on the bird matters
    /// because KillEnemy removes its mover.
    /// </summary>
    public void OnWorldStop()
    {
        if (_spike != null)
            _spike.GetComponent<TutorialElementMoveAndQuickRespawn>().EnableMove(false);
        if (_tutoEnemy != null && _tutoEnemy.GetComponent<TutorialElementMoveAndQuickRespawn>())
            _tutoEnemy.GetComponent<TutorialElementMoveAndQuickRespawn>().EnableMove(false);

    }

    public void OnWorldMoving()
    {
        if (_spike != null)
            _spike.GetComponent<TutorialElementMoveAndQuickRespawn>().EnableMove(true);

        if (_tutoEnemy != null && _tutoEnemy.GetComponent<TutorialElementMoveAndQuickRespawn>())
            _tutoEnemy.GetComponent<TutorialElementMoveAndQuickRespawn>().EnableMove(true);

    }

    /// <summary>
    /// The delay counts down by Time.deltaTime once per frame, so it follows the game's time scale.
    /// </summary>
    IEnumerator DelayUpdatePhaseCoroutine(float delay)
    {
        var currentWaitTime = delay;
        while (currentWaitTime > 0)
        {
            currentWaitTime -= Time.deltaTime;
            yield return 0;
        }
        UpdateTutorialPhase();
    }


    /// <summary>
    /// Hides the Next button for the delay, then shows it and gives it focus. In START,
    /// JUMP_TEST_DONE and JUMPED_OVER_OBSTACLE it also shows the touch hint, clearing any pending
    /// Hide trigger first so that Show takes effect.
    /// </summary>
    IEnumerator DelayActivationButtonCoroutine(float delay)
    {

        _nextButton.gameObject.SetActive(false);
        var currentWaitTime = delay;
        while (currentWaitTime > 0)
        {
            currentWaitTime -= Time.deltaTime;
            yield return 0;
        }
        _nextButton.gameObject.SetActive(true);
        _nextButton.Select();
        if (currentTutorialPhase == (int)Phases.START || currentTutorialPhase == (int)Phases.JUMP_TEST_DONE || currentTutorialPhase == (int)Phases.JUMPED_OVER_OBSTACLE)
        {
            _touchIconAnimator.ResetTrigger("Hide");
            _touchIconAnimator.SetTrigger("Show");
        }

    }


    /// <summary>
    /// Waits five seconds of scaled time after END before hiding the tutorial canvas.
    /// </summary>
    IEnumerator DelayDisableGameObject()
    {
        var currentWaitTime = 5f;
        while (currentWaitTime > 0)
        {
            currentWaitTime -= Time.deltaTime;
            yield return 0;
        }
        _canvasTuto.SetActive(false);
    }

    public void OnRecoverFinished()
    {
        _skipButton.interactable = true;
    }

    private void TutorialFinished()
    {
        OnTutorialDone.Invoke();
    }
}

/// <summary>
/// Values start at 1 and phases advance by adding one, so the order of the members is the order in
/// which the tutorial runs.
/// </summary>
public enum Phases
{
	START = 1,
	RUNNING,
	ARROW_TEST_START,
	ARROWS_SHOTS,
	ENEMY_KILLED,
    JUMP_TEST_START,
	JUMP_TEST_DONE,
	JUMPED_OVER_OBSTACLE,
	END

}
