/*
 * Runs one play session of the game scene as a singleton. On awake it caches scene components,
 * initialises objectives and character selection, and subscribes its handlers to the scoring,
 * power-up, pause, world, tutorial and end-screen events, so most behaviour below runs as event
 * callbacks. A run starts when the menu raises its launch event (TouchToStartGame) and goes
 * through StartCurrentScene, either into the tutorial or straight into play. It ends in
 * OnGameOver, which offers a revive; declining leads to FinishGameOver and the end screen, and
 * Restart reloads the scene. Player permissions are mirrored onto the current character
 * controller, while pause, bullet time and world motion share state through
 * GamePlayVariables.Instance.
 */
using System.Collections;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Unity adds a PerformanceLevel when this component is added, so the GetComponent in
/// SingletonAwake finds one. TutorialManager, HudColorManager, ScoringModel, PowerUpsModel and
/// GameManagerCheatMode are fetched the same way and must be put on this object by hand.
/// </summary>
[RequireComponent(typeof(PerformanceLevel))]
public class GameManager : SingleMonoBehaviour<GameManager>
{
	#region Serialize Fields

	[SerializeField]
	bool playTutoOnlyOnce = false;           // This is only for designers
	 
	/// <summary>
	/// PlayerPrefs key holding 1 once the tutorial has been completed. It is written in
	/// OnTutorialCompleted and read in SingletonAwake only when
	/// GamePlayVariables.Instance.playTutoOnlyOnce is set.
	/// </summary>
	const string TUTORIAL_ALREADY_SEEN_PREF = "TUTORIAL_ALREADY_SEEN_PREF";
	
	[SerializeField]
	AudioMixer masterMixer;

	[SerializeField]
	PowerUpPanel powerUpPanel;
	
	[SerializeField]
	NoFallGround noFallGround;
	
	[SerializeField]
	Transform _backAndFrontLimitParent;
	
	[SerializeField]
	float delayBetweenTutoAndStart = 1f;
	
	/// <summary>
	/// Seconds after FinishGameOver before MoveCameraToSky runs; it is scheduled independently of
	/// the end screen, so either may come first.
	/// </summary>
	[SerializeField]
	float timeBeforeMoveToSky = 1f;
	
	/// <summary>
	/// Seconds after FinishGameOver before DisplayEndScreen runs.
	/// </summary>
	[SerializeField]
	float timeBeforeEndScreen = 1f;
	
	[SerializeField]
	bool cursorVisibleAtStart = true;

	/// <summary>
	/// The current player character. It is replaced through ChangeCurrentCharacterController, which
	/// also wires its death, dark-zone, landing, jump and shooting events. Some handlers check it
	/// for null first, others use it directly.
	/// </summary>
	[SerializeField]
	ArcherCharacterStateController m_viking;
	
	[Header("starting Title Bricks")]
	[SerializeField]
	GameObject boatBrick;
	
	[SerializeField]
	GameObject forgeBrick;
	
	#endregion		// Serialize Fields

	#region PUBLIC FIELDS

	[Header("Game System Variables")]
	public string DefaultLanguage = "en_US";

	/// <summary>
	/// Overwritten in Start with the enum name of Application.systemLanguage (for example
	/// "English"), so it does not share the "en_US" format of DefaultLanguage.
	/// </summary>
	public string Language;
	
	/// <summary>
	/// Raised by UpdateCoinHUD once the HUD shows the final TotalCoin. A count cut short by
	/// LaunchCoinUpdateCoroutine never raises it.
	/// </summary>
	[HideInInspector]
	public UnityEvent OnCoinUpdatedFinishEvent = new UnityEvent();

	/// <summary>
	/// Static, so it keeps its value across scene reloads. It is set in Start from a static Java
	/// method and only compared against zero here.
	/// </summary>
	public static int mediaFlag;

	#endregion 		// PUBLIC FIELDS

	#region Properties

	// Player input control
	private bool gameManagerPlayerCanInputTouch;
	
	private bool playerCanShoot = true;
	
	private bool playerCanJump = true;

	/// <summary>
	/// Each permission setter stores the value and forwards it to the current character controller
	/// when one is assigned. A controller assigned later through ChangeCurrentCharacterController
	/// only receives a value when a setter runs again.
	/// </summary>
	public bool GameManagerPlayerCanInputTouch {
		get { return gameManagerPlayerCanInputTouch;}
		set {
			gameManagerPlayerCanInputTouch = value;
			if (m_viking != null) {
				m_viking.ControllerPlayerCanInputTouch = value;
			}
		}
	}

	public bool PlayerCanShoot {
		get { return playerCanShoot;}
		set {
			playerCanShoot = value;
			if (m_viking != null) {
				m_viking.ControllerPlayerCanShoot = value;
			}
		}
	}

	public bool PlayerCanJump {
		get { return playerCanJump;}
		set {
			playerCanJump = value;
			if (m_viking != null) {
				m_viking.ControllerPlayerCanJump = value;
			}
		}
	}
	
	// managers

	[Header("Other Managers")]
	[SerializeField]
	WorldStateController worldStateController;

	[SerializeField]
	ParallaxController parallaxController;

	[SerializeField]
	ScoringViewManager scoringViewManager;

	[SerializeField]
	PauseHandler pauseHandler;

	[SerializeField]
	PauseMenu pauseMenu;

	[SerializeField]
	LoopLayerManager loopLayerManager;

	[SerializeField]
	CharacterSelect characterSelect;

	EndScreen endScreen;

	ObjectivesManager objectiveManager;

	TutorialManager tutorialManager;
	
	HudColorManager hudColorScript;

	ReviveMenu _reviveMenu;
	
	PerformanceLevel performanceLevelScript;

	#endregion		// PROPERTIES

	// ANCHORS
	private GameObject _mainCamera;	
	
	/// <summary>
	/// Looked up by name on first use and then cached. GameObject.Find only returns active objects,
	/// so SingletonAwake reads this property before DisableMainCamera deactivates the camera. A
	/// first lookup after that would return null, and the .gameObject access would throw.
	/// </summary>
	GameObject mainCamera {
		get {
			if (_mainCamera == null) {
				_mainCamera = GameObject.Find("MainCamera").gameObject;
			}
			return _mainCamera;
		}
	}

	CameraFollowPlayer cameraFollowPlayer;
	
	CameraEffect mainCameraEffect;
	
	PowerUpsModel powerUpsModel;

	ScoringModel scoringModel;
	
	RectTransform canvasUI;
	
	/// <summary>
	/// Set when the level end is reached; OnWorldStopped then keeps the character walking forward
	/// instead of halting it.
	/// </summary>
	bool isEndReached;
	
	/// <summary>
	/// Chooses the target of the easing in Update. It is set by ActivatePowerUpEffect and cleared
	/// by OnPowerUpEffectTerminated, both for bullet time only.
	/// </summary>
	bool inBulletTime;
	
	/// <summary>
	/// True from the tutorial branch of StartCurrentScene until OnTutorialCompleted. While set, it
	/// routes world stop/move and resume to the tutorial manager and stops OnGameOver from opening
	/// the revive menu.
	/// </summary>
	bool inTutorial;

	/// <summary>
	/// Checked and incremented only in Start.
	/// </summary>
	int _loopBannerCnt;
	
	//Canvas

	[Header("Canvas")]
	[SerializeField]
	GameObject pauseCanvasGO;
	
	[SerializeField]
	GameObject powerUpCanvasGO;
	
	[SerializeField]
	GameObject reviveCanvasGO;
	
	[SerializeField]
	GameObject objectiveCanvasGO;

	// Achievement:
	public int TotalCoin {get {return scoringModel.TotalCoin;}}

	bool darkZoneAllKill;

	#region Single_Implementation

	/// <summary>
	/// Order matters here. The camera components are read while the camera is still active.
	/// Objectives are initialised before their done count unlocks characters, and the level label
	/// uses that same count. Listeners are attached on every fresh instance.
	/// </summary>
	protected override void SingletonAwake() {
		cameraFollowPlayer = mainCamera.GetComponent<CameraFollowPlayer>();
		mainCameraEffect = mainCamera.GetComponent<CameraEffect>();

		// In debug mode, pause and resume change the game's own timeScale value instead of
		// Time.timeScale, so it starts at 1 here.
		if (GamePlayVariables.Instance.debugMode) {
			GamePlayVariables.Instance.timeScale = 1;
		}

		// A one-shot reset: the flag clears itself, so the wipe of these values and of the
		// iCloud-backed preferences does not repeat on the next awake.
		if (GamePlayVariables.Instance.resetAllPlayerPrefAtStart) {
			GamePlayVariables.Instance.GameVersion = 0;
			GamePlayVariables.Instance.NoAdsActive = false;
			GamePlayVariables.Instance.resetAllPlayerPrefAtStart = false;
			GamePlayVariables.Instance.PlayerAlreadyPlayedThisGame = false;
			GamePlayVariables.Instance.CheckPremiumFreeToPlayDone = false;
			GamePlayVariables.Instance.BootsHooksToRefundCheckDone = false;

			iCloudTools.ResetPlayerPrefs();
		}
		
		Cursor.visible = cursorVisibleAtStart;
		
		objectiveManager = objectiveCanvasGO.GetComponent<ObjectivesManager>();
		objectiveManager.Init();
		
		characterSelect.Init();
		
		// Characters unlock from the number of completed objectives, so objectiveManager.Init must
		// run before this.
		characterSelect.UnlockCharacters(objectiveManager.objectiveDoneCount);
		
		characterSelect.InitCharacterSelect();
		
		// The menu's launch event is the entry point of a run: it calls TouchToStartGame.
		MenuManager.Instance.OnGameLaunchedEvent.AddListener(TouchToStartGame);
		
		// Puts the menu last among its siblings, so it is drawn above them in UI ordering.
		MenuManager.Instance.transform.SetAsLastSibling();
		
		MenuManager.Instance.SetCharacterSelectScript(characterSelect);
		
		tutorialManager = GetComponent<TutorialManager>();
		
		tutorialManager.OnTutorialDone.AddListener(OnTutorialCompleted);

		hudColorScript = GetComponent<HudColorManager>();

		performanceLevelScript = GetComponent<PerformanceLevel>();
		performanceLevelScript.CurrentPerformanceLevelUpdatedEvent.AddListener(OnCurrentPerformanceLevelUpdated);

		pauseMenu.OnClickBackEvent.AddListener(OnClickBackFromPause);

		DisableMainCamera();

		scoringModel = GetComponent<ScoringModel>();
		scoringModel.OnScoringUpdateEvent.AddListener(OnScoringUpdate);
		scoringModel.OnCoinUpdateEvent.AddListener(OnCoinUpdate);
		scoringModel.OnScoreComboUpdateEvent.AddListener(OnComboUpdate);
		
		// Cleared before subscribing, so the bonus event ends up with exactly one handler,
		// OnBonusPointsScored, even if listeners were left on the model.
		scoringModel.OnScoreBonusPointsEvent.RemoveAllListeners();
		scoringModel.OnScoreBonusPointsEvent.AddListener(OnBonusPointsScored);

		scoringModel.OnComboMultiplierChangedEvent.AddListener(OnMultiplierChanged);
		
		scoringViewManager.OnHeadShotEvent.AddListener(OnHeadShotMade);

		// Shows the completed-objective count as the level; for example, 7 completed objectives
		// give "Lvl 7".
		scoringViewManager.lvlText.text = "Lvl " + objectiveManager.objectiveDoneCount;
		
		canvasUI = scoringViewManager.GetComponent<RectTransform>();

		powerUpsModel = GetComponent<PowerUpsModel>();
		powerUpsModel.ActivatePowerUpEffectRequestedEvent.AddListener(ActivatePowerUpEffect);
		powerUpsModel.OnPowerUpEffectUpdatedEvent.AddListener(UpdatePowerUpEffect);
		powerUpsModel.OnPowerUpEffectTerminatedEvent.AddListener(OnPowerUpEffectTerminated);

		pauseMenu.GetObjInfo(objectiveManager.CurrentObjectives);
		
		// The seen flag is restored from PlayerPrefs only when the once-only option in
		// GamePlayVariables is on. Otherwise TutorialAlreadySeen keeps whatever value it already
		// holds.
		if (GamePlayVariables.Instance.playTutoOnlyOnce) {
			GamePlayVariables.Instance.TutorialAlreadySeen = PlayerPrefs.GetInt(TUTORIAL_ALREADY_SEEN_PREF, 0) != 0;
		}
		
		objectiveManager.OnObjDoneInGameEvent.AddListener(OnObjectiveDoneInGame);

		MenuManager.Instance.SetScoringAndObjectiveManager(scoringModel, objectiveManager);

		_reviveMenu = reviveCanvasGO.GetComponent<ReviveMenu>();

		// The end screen is reached through its own singleton rather than a serialized reference.
		endScreen = EndScreen.Instance;
		
		// The end screen outlives the reload: the destroyed GameManager's listeners go first.
		endScreen.OnObjectiveCountUpEvent.RemoveAllListeners();
		endScreen.OnRestartButtonClicked.RemoveAllListeners();
		endScreen.OnQuitButtonClicked.RemoveAllListeners();
		endScreen.OnObjectiveCountUpEvent.AddListener(OnObjectiveCountUp);
		endScreen.OnRestartButtonClicked.AddListener(Restart);
		endScreen.OnQuitButtonClicked.AddListener(Quit);

		// Hidden until DisplayEndScreen activates it after a lost run.
		endScreen.gameObject.SetActive(false);
	}

	/// <summary>
	/// Subscribes to pause, debug-menu, cheat and world events each time the component is enabled.
	/// RemoveGameManagerListeners, called by Restart, detaches the pause, cheat and world stop/move
	/// handlers.
	/// </summary>
	private void OnEnable() {
		pauseHandler.OnPause.AddListener(PauseGame);
		pauseHandler.OnResume.AddListener(ResumeGame);

		pauseHandler.OnInvincibleChange.AddListener(OnInvincibleChangeInDbgMenu);
		pauseHandler.OnDifficultyChange.AddListener(OnDifficultyChangeInDbgMenu);
		pauseHandler.OnComboChange.AddListener(OnComboChangeInDbgMenu);

		// GameManagerCheatMode must sit on this object; without it, cheats is null and the
		// AddListener call throws.
		var cheats = gameObject.GetComponent<GameManagerCheatMode>();
		cheats.OnToggleWorldMoving.AddListener(worldStateController.ToggleWordlMoving);
		
		worldStateController.OnWorldInitializedEvent.AddListener(OnWorldInitialized);
		worldStateController.OnWorldIsStoppedEvent.AddListener(OnWorldStopped);
		worldStateController.OnWorldIsMovingEvent.AddListener(OnWorldMoving);
		worldStateController.OnAnyEnemyDeadEvent.AddListener(OnEnemyDead);
		worldStateController.OnLevelEndReachedEvent.AddListener(OnLevelEndReached);
		worldStateController.OnScoringForEnemyDamagedEvent.AddListener(OnScoringActionOccured);
		worldStateController.OnBrickEmptiedEvent.AddListener(OnBrickEmptied);
		worldStateController.OnPowerUpCollectedEvent.AddListener(OnPowerUpCollected);
	}

	/// <summary>
	/// Called by Restart just before the scene reload.
	/// </summary>
	private void RemoveGameManagerListeners()
	{
		pauseHandler.OnPause.RemoveListener(PauseGame);
		pauseHandler.OnResume.RemoveListener(ResumeGame);

		var cheats = gameObject.GetComponent<GameManagerCheatMode>();
		cheats.OnToggleWorldMoving.RemoveListener(worldStateController.ToggleWordlMoving);

		worldStateController.OnWorldIsStoppedEvent.RemoveListener(OnWorldStopped);
		worldStateController.OnWorldIsMovingEvent.RemoveListener(OnWorldMoving);
	}

	#endregion 		// Single_Implementation

	#region PrivateMethods

	/// <summary>
	/// Runs after every awake in the scene, so MenuManager and the world controller are already set
	/// up. It resets global engine state that survives a scene reload, stops the world until a run
	/// starts, and hooks the action key to OnActionPressed.
	/// </summary>
	private void Start () {

		// prevent screen from going to sleep mode
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// deactivated vSync and instead target max framerate
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;

		// Time.timeScale is global and survives LoadScene. Restart from the pause menu reloads
		// with it still at 0, so it is put back to 1 here.
		Time.timeScale = 1;

		Language = Application.systemLanguage.ToString();

		isEndReached = false;
		// The world stays still on the title screen until StartCurrentScene calls StartMoving.
		worldStateController.StopMoving();
		
		MenuManager.Instance.Init();
		
		InputManager.OnActionKeyPressed.AddListener(OnActionPressed);

		// Calls a static Java method through Unity's Android bridge, so this only works in an
		// Android player.
		mediaFlag = new AndroidJavaClass("org.roid.sharp.ILBridge").CallStatic<int>("getMediaFlag");
		Debug.Log("MyLog: getMediaFlag, mediaFlag is " + mediaFlag);
		// _loopBannerCnt is an instance field and Start runs once per instance. On each new
		// GameManager the banner request therefore depends only on mediaFlag being nonzero; the
		// counter then goes to 1.
		if(_loopBannerCnt == 0 && mediaFlag != 0)
		{
			Debug.Log("MyLog: mediaLoadBanner");
			new AndroidJavaClass("org.roid.sharp.ILBridge").CallStatic( "mediaLoopBanner", false );
		}
		_loopBannerCnt++;
		// Each scene load starts with no revive ads counted.
		GamePlayVariables.Instance.reviveAdCount = 0;
		// Loads the logo texture in the background; see OnLoadTexture.
		StartCoroutine(OnLoadTexture());
	}
	
	/// <summary>
	/// While the world moves, eases the bullet-time coefficient every frame. It moves toward the
	/// power-up's time scale factor during bullet time and toward 1 otherwise, and the result is
	/// applied as pitch to the music layers and to the world's audio source. While a run is
	/// started, Escape toggles pause.
	/// </summary>
	private void Update()
	{

		if (GamePlayVariables.Instance.WorldIsMoving) {
			if (inBulletTime) {
				// Lerp with t = 5 * deltaTime closes a fixed share of the gap each frame. At 60
				// fps t is about 0.083, so going from 1 toward a factor of 0.5 the first frame
				// gives 1 + (0.5 - 1) * 0.083 ≈ 0.958, and the value approaches the target without
				// landing on it exactly.
				float newBulletTimeValue = Mathf.Lerp(GamePlayVariables.Instance.CurrentBulletTimeCoef, 
					GamePlayVariables.Instance.BulletTimePowerUpTimeScaleFactor, 5 * Time.deltaTime );
				GamePlayVariables.Instance.CurrentBulletTimeCoef = newBulletTimeValue;
				
				loopLayerManager.changeMusicPitch(newBulletTimeValue);
				// The audio source is looked up every frame; GetComponentInParent checks the
				// controller's own object before its parents.
				worldStateController.GetComponentInParent<AudioSource>().pitch = newBulletTimeValue;
			}
			else {
				float newBulletTimeValue = Mathf.Lerp(GamePlayVariables.Instance.CurrentBulletTimeCoef, 1f, 5 * Time.deltaTime );
				GamePlayVariables.Instance.CurrentBulletTimeCoef = newBulletTimeValue;
				
				loopLayerManager.changeMusicPitch(newBulletTimeValue);
				worldStateController.GetComponentInParent<AudioSource>().pitch = newBulletTimeValue;
			}
		}

		if (GamePlayVariables.Instance.IsGameStarted) {
			// Unity maps the Android back button to Escape, so back also toggles pause during a
			// run.
			if (Input.GetKeyDown(KeyCode.Escape)) {
				if (!pauseHandler.inPause) {
					pauseHandler.Pause();
				}
				else {
					pauseHandler.Resume();
				}
			}
		}
	}
	
	/// <summary>
	/// Resets objectives and the end-screen animator, sets the load flags, restarts the menu,
	/// detaches listeners and reloads the active scene by name.
	/// </summary>
	public void Restart() {
		objectiveManager.ResetAll();
		// An Animator trigger stays set until a transition consumes it, so the pending Show, Hide
		// and score triggers are cleared before Reset is set.
		scoringViewManager.animator.ResetTrigger("Show");
		scoringViewManager.animator.ResetTrigger("Hide");
		scoringViewManager.animator.ResetTrigger("ShowScore");
		scoringViewManager.animator.ResetTrigger("ShowScoreDirect");
		scoringViewManager.animator.SetTrigger("Reset");
		endScreen.ResetEndScreenAnimator();
		// IsGameStarted goes false, so Escape and the focus-loss pause do nothing until the next
		// run starts.
		GamePlayVariables.Instance.QuickStartOnLoad = true;
		GamePlayVariables.Instance.IsGameStarted = false;
		MakeFlyingBirdFlyingAgain();
		MenuManager.Instance.RestartMenu();
		RemoveGameManagerListeners();
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
	
	private void Quit() {
		Application.Quit();
	}
	
	/// <summary>
	/// Unity calls this with true when the app goes to the background. Only a running game that is
	/// neither on the end screen nor already paused is paused, through the same handler as the
	/// pause button, and the focus loss is logged with the death count.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus && GamePlayVariables.Instance.IsGameStarted && !endScreen.gameObject.activeInHierarchy && !pauseHandler.inPause){
			pauseHandler.OnClickButton();
			Dictionary<string, object> parameters = new Dictionary<string, object> ();
			parameters.Add("deaths", GamePlayVariables.Instance.deathCount);
			Analytics.CustomEvent("focusLost", parameters);
		}
	}

	/// <summary>
	/// Entry point of a run. It switches from the menu camera, prepares and starts the brick
	/// spawner, and moves the character to the scene root. It then records the character's x as the
	/// revive position and places the front and back limits at the character before
	/// StartCurrentScene.
	/// </summary>
	public void TouchToStartGame()
	{
		ChangeCamera();

		worldStateController.SetBrickSpawnerScript();

		worldStateController.StartBrickSpawner();
		
		m_viking.transform.SetParent(null);
		m_viking.reviveXPos = m_viking.transform.position.x;
		_backAndFrontLimitParent.position = m_viking.transform.position;

		StartCurrentScene();
	}
	
	void DisableMainCamera() {
		mainCamera.SetActive(false);
	}
	
	void ChangeCamera() {
		mainCamera.SetActive(true);
		MenuManager.Instance.DesactivateMenuCamera();
	}

	/// <summary>
	/// Two paths. When the tutorial is unseen or forced, the score HUD is hidden, the tutorial
	/// canvas and its listeners are set up, and player input is left for the tutorial to grant.
	/// Otherwise the score HUD, objectives and all player inputs are enabled. The shared tail
	/// resets revive count and price, shows the pause and power-up canvases, starts camera
	/// following and world movement, and marks the game started. OnTutorialCompleted calls this
	/// again with TutorialAlreadySeen true, so that call takes the second path.
	/// </summary>
	void StartCurrentScene()
	{
		if(!GamePlayVariables.Instance.TutorialAlreadySeen || GamePlayVariables.Instance.ForceTutorialDisplay){

			scoringViewManager.animator.ResetTrigger("Show");
			scoringViewManager.animator.SetTrigger("Hide");
			
			tutorialManager.EnableCanvasTuto();
			// Clearing the force flag here makes the second call from OnTutorialCompleted skip the
			// tutorial.
			GamePlayVariables.Instance.ForceTutorialDisplay = false;
			
			tutorialManager.OnPlayerRecoverEvent.AddListener(PlayerAndWorldRecover);
			tutorialManager.SetPlayerCanTouchEvent.AddListener(SetPlayerCanTouch);
			tutorialManager.SetPlayerCanShootEvent.AddListener(SetPlayerCanShoot);
			tutorialManager.SetPlayerCanJumpEvent.AddListener(SetPlayerCanJump);

			// Invoke works by method name: the tutorial's first phase starts 1.5 seconds later.
			// Renaming UpdateTutorialPhase breaks this without a compile error.
			tutorialManager.Invoke("UpdateTutorialPhase", 1.5f);
			
			inTutorial = true;

			// During the tutorial, damage goes to OnTakeDamageOnTutorial. OnTutorialCompleted
			// removes this listener and the SetInputEvent one; the tutorial manager's listeners
			// and RecoverFinishEvent stay attached.
			m_viking.OnPlayerTakeDamageEvent.AddListener(OnTakeDamageOnTutorial);
			
			m_viking.SetInputEvent.AddListener(SetPlayerCanTouch);
			
			m_viking.RecoverFinishEvent.AddListener(OnRecoverFinished);
			
			m_viking.SetIsInTutorial (true);
			
		} else {
			scoringViewManager.animator.SetTrigger("ShowScore");
			
			// Enabling player input:
			SetPlayerCanJump(true);
			SetPlayerCanShoot(true);
			SetPlayerCanTouch (true);
			
			scoringModel.OnGameStart();
			
			scoringViewManager.gameObject.SetActive(true);
			
			// Touch was enabled just above; this enables it again after 0.5 s, re-asserting it if
			// it was turned off in between.
			Invoke("DelayPlayerCanTouchActivation", 0.5f);

			objectiveCanvasGO.SetActive(true);
			objectiveManager.ShowObjectives();
			
			
			// The shot helper feedback follows the ShootHelperEnable setting.
			tutorialManager.touchFeedback.SetActive(GamePlayVariables.Instance.ShootHelperEnable);
		}

		// Enabling general inputs:
		InputManager.singleton.SetActive(true);
		
		GamePlayVariables.Instance.PlayerAlreadyPlayedThisGame = true;
		GamePlayVariables.Instance.reviveCount = 0;
		// Every run starts the revive price from its initial value.
		GamePlayVariables.Instance.currentRevivePrice = GamePlayVariables.Instance.initRevivePrice;

		characterSelect.OnGameStart();

		pauseCanvasGO.SetActive(true);
		
		powerUpCanvasGO.SetActive(true);
		// Sets the pause menu's sorting order to 201, so it draws above canvases with a lower
		// order.
		pauseMenu.SetSortingOrder(201);
		
		
		cameraFollowPlayer.CameraFollowingActive = true; 
		
		worldStateController.StartMoving();

		GamePlayVariables.Instance.IsGameStarted = true;
		GamePlayVariables.Instance.runTime = 0;
		MakeFlyingBirdFlyingAgain();
		pauseHandler.SetInteract(true);
		// Design events use colon-separated names such as "Game:start".
		AnalyticsManager.NewDesignEvent("Game:start");
	}

	void DelayPlayerCanTouchActivation()
	{
		SetPlayerCanTouch(true);
	}

	/// <summary>
	/// Turning touch off first releases any aim in progress, so a held aim does not stay active
	/// while input is blocked. Turning it on leaves the bow alone.
	/// </summary>
	void SetPlayerCanTouch(bool active)
	{
		if(!active){
			m_viking.ArcherBowStateController.TryReleaseAim();
		}
		GameManagerPlayerCanInputTouch = active;
	}

	void SetPlayerCanShoot(bool active)
	{
		PlayerCanShoot = active;
	}

	void SetPlayerCanJump(bool active)
	{
		PlayerCanJump = active;
	}

	/// <summary>
	/// Called from the character's RecoverFinishEvent during the tutorial: it notifies the tutorial
	/// and hides the revive canvas.
	/// </summary>
	void OnRecoverFinished()
	{
		tutorialManager.OnRecoverFinished();
		reviveCanvasGO.SetActive(false);
	}
	
	/// <summary>
	/// Stores the seen flag in both PlayerPrefs and GamePlayVariables and detaches the tutorial
	/// damage and input handlers. It then switches the world to the normal brick spawner and
	/// re-enters StartCurrentScene for a normal run.
	/// </summary>
	void OnTutorialCompleted()
	{
		PlayerPrefs.SetInt(TUTORIAL_ALREADY_SEEN_PREF, 1);
		GamePlayVariables.Instance.TutorialAlreadySeen = true;
		
		inTutorial = false;
		
		m_viking.OnPlayerTakeDamageEvent.RemoveListener(OnTakeDamageOnTutorial);
		
		m_viking.SetInputEvent.RemoveListener(SetPlayerCanTouch);
		m_viking.SetIsInTutorial (false);
		GamePlayVariables.Instance.ForceTutorialDisplay = false;
		
		//This must be called before StartMoving()!
		worldStateController.SwitchTutoToWorldBrickSpawnerScript();

		scoringViewManager.animator.SetTrigger("ShowScoreDirect");
		
		StartCurrentScene();
	}
	
	
	/// <summary>
	/// Shared by the tutorial's recover event and OnReviveValidated. It revives the character,
	/// repositions the no-fall ground under it, lets the world controller recover, and shows the
	/// pause and power-up canvases that OnGameOver hid.
	/// </summary>
	public void PlayerAndWorldRecover()
	{
		m_viking.Recover();
		noFallGround.SetPosAndGroundChecker(m_viking);
		worldStateController.OnRecover();
		pauseCanvasGO.SetActive(true);
		powerUpCanvasGO.SetActive(true);
	}

	#endregion		// PRIVATE_METHODS

	#region Events response

	/// <summary>
	/// Leaving from the pause menu restarts the scene while Time.timeScale is still 0; Start sets
	/// it back to 1.
	/// </summary>
	void OnClickBackFromPause() {
		Restart();
	}
	
	/// <summary>
	/// Sends the current performance level, combo and stats to the pause handler and the run
	/// counters to the pause menu. It then blocks touch, freezes time and saves to iCloud. In debug
	/// mode only the game's own timeScale value is zeroed, so Time.timeScale keeps running.
	/// </summary>
	void PauseGame() {
		pauseHandler.UpdateValue(performanceLevelScript.CurrentPerformanceLevel, scoringModel.CurrentConsecutiveShots,
		                         scoringModel.statsToDictionary());

		pauseMenu.UpdateInfo(scoringModel.killRunCounter, scoringModel.headRunCounter, scoringModel.specialRunCounter, scoringModel.distanceRunCounter,
		                     scoringModel.comboRunCounter, scoringModel.jumpRunCounter, scoringModel.quickRunCounter, scoringModel.reverseRunCounter,
		                     scoringModel.closeRunCounter, scoringModel.longRunCounter, scoringModel.groupKillRunCounter);
		
		SetPlayerCanTouch(false);

		if (GamePlayVariables.Instance.debugMode) {
			GamePlayVariables.Instance.timeScale = 0;
		}
		else {
			Time.timeScale =0;
		}

		iCloudTools.SaveInCloud();
	}

	/// <summary>
	/// Mirrors PauseGame: touch is turned back on, the tutorial button highlight is restored, birds
	/// are set flying again, and the time scale returns to 1.
	/// </summary>
	void ResumeGame() {
		SetPlayerCanTouch(true);
		
		if (inTutorial) {
			tutorialManager.SetButtonHighlight();
		}
		
		MakeFlyingBirdFlyingAgain ();
		
		if (GamePlayVariables.Instance.debugMode) {
			GamePlayVariables.Instance.timeScale = 1;
		}
		else {
			Time.timeScale = 1;
		}
	}
	
	void OnWorldInitialized() {
		if (GamePlayVariables.Instance.QuickStartOnLoad) {
		}
	}

	/// <summary>
	/// After the level end is reached, the character keeps walking forward even though the world
	/// has stopped; otherwise it halts with the world. The parallax is told in both cases.
	/// </summary>
	void OnWorldStopped() {
		if (inTutorial) {
			tutorialManager.OnWorldStop();
		}
		
		if (isEndReached) {
			m_viking.CharacterIsMovingForward = true;
		}
		else {
			m_viking.CharacterIsMovingForward = false;
		}

		parallaxController.OnWorldStops();
	}

	void OnWorldMoving() {
		if (inTutorial) {
			tutorialManager.OnWorldMoving();
		}
		
		m_viking.CharacterIsMovingForward = true;

		parallaxController.OnWorldMoves();
	}

	/// <summary>
	/// Set before OnGameSuccess stops the world, so a world-stopped report caused by that stop
	/// already sees the flag.
	/// </summary>
	void OnLevelEndReached()
	{
		isEndReached = true;
		OnGameSuccess();
	}

	/// <summary>
	/// The action key makes the character try to jump, but only when touch input is allowed and the
	/// game is not paused.
	/// </summary>
	void OnActionPressed()
	{
		if (!GameManagerPlayerCanInputTouch) {
			return;
		}
		if (pauseHandler.inPause) {
			return;
		}
		if (m_viking != null) {
			m_viking.TryStateChange(GenericCharacterStateController.CharacterStates.jumping);
		}
	}
	
	void OnEnemyDead() {
		scoringModel.allKillCounterUp();
	}
	
	/// <summary>
	/// Searches the scene for every active FlyingBirdStateController on each call; used at run
	/// start, on resume and on restart.
	/// </summary>
	void MakeFlyingBirdFlyingAgain() {
		FlyingBirdStateController[] birds = FindObjectsOfType<FlyingBirdStateController>();
		foreach (FlyingBirdStateController bird in birds) {
			bird.TryStateChange(EnemyStateController.EnemyStates.flying);
		}
	}

	/// <summary>
	/// The parameter is not used; the level is read back from the performance script instead.
	/// </summary>
	void OnCurrentPerformanceLevelUpdated(int currentPerformanceLevel) {
		worldStateController.UpdateCurrentPerformanceLevel(performanceLevelScript.CurrentPerformanceLevel);
	}

	/// <summary>
	/// Debug-menu hooks from the pause handler. Difficulty forces the performance level, combo
	/// overwrites the consecutive shot count, and invincibility sets the global flag.
	/// </summary>
	void OnDifficultyChangeInDbgMenu(int newDifficulty) {
		performanceLevelScript.ForcedChangeCurrentLevel(newDifficulty);
	}

	void OnComboChangeInDbgMenu(int newCombo) {
		scoringModel.CurrentConsecutiveShots = newCombo;
	}

	void OnInvincibleChangeInDbgMenu(bool newValue) {
		GamePlayVariables.Instance.invincible = newValue;
	}

	/// <summary>
	/// Wired to the character's dying event. It stops camera following, logs the death type and
	/// last landed brick, hides the objective, power-up and pause canvases, stops the world and
	/// flashes the screen. Outside the tutorial it also ends the run, resets power-ups and HUD,
	/// disables pause, plays the death sound and opens the revive menu. The run then finishes
	/// through OnCancelRevive or resumes through OnReviveValidated.
	/// </summary>
	void OnGameOver() {
		cameraFollowPlayer.ResetTargetLandedPosition();
		cameraFollowPlayer.CameraFollowingActive = false;
		cameraFollowPlayer.SetSmoothValue(GamePlayVariables.Instance.softLerpSmoothForTargetFollowing);

		ReviveMenu.DeathType reason = m_viking.deathType;
		AnalyticsManager.NewDesignEvent("GameOver:DeathType:"+ reason);
		AnalyticsManager.NewDesignEvent("GameOver:Brick:"+ m_viking.lastLandedBrickName);

		scoringViewManager.OnGameOverSetCoinEvent();
		
		if (!inTutorial) {

			GamePlayVariables.Instance.IsGameStarted = false;
			// FinishGameOver compares this count against 10.
			GamePlayVariables.Instance.deathCount++;
			
			powerUpsModel.ResetAll();
			scoringViewManager.HideAllCoin();
			scoringViewManager.HideAllHistory();
			scoringViewManager.animator.ResetTrigger("Show");
			scoringViewManager.animator.ResetTrigger("Hide");
			scoringViewManager.animator.ResetTrigger("ShowScore");
			scoringViewManager.animator.ResetTrigger("ShowScoreDirect");
			scoringViewManager.animator.SetTrigger("Reset");
			pauseHandler.SetInteract (false);
			pauseHandler.gameObject.SetActive (false);
			powerUpPanel.HideAllPowerUp();
			noFallGround.RemoveGroundActive();
            // A pooled sound object, placed at local zero under its current parent.
            GameObject playerDeath = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_playerDeath, false);
            playerDeath.transform.localPosition = Vector3.zero;
            playerDeath.GetComponent<SfxLauncher>().Play();

			// Update only eases this value while the world is reported moving. OnCancelRevive
			// restores it to 1; after a revive it eases back up from 0.
			GamePlayVariables.Instance.CurrentBulletTimeCoef = 0f;

            reviveCanvasGO.SetActive(true);
            scoringViewManager.ShowTotalCoin(TotalCoin);
			_reviveMenu.StartReviveMenu(reason);
		}

		objectiveCanvasGO.SetActive(false);
		powerUpCanvasGO.SetActive(false);
		pauseCanvasGO.SetActive(false);
		
		worldStateController.StopMoving();

		MenuManager.Instance.LaunchDeathFlash();
	}

	/// <summary>
	/// The final step of a lost run. It leaves any dark-zone effect, closes scoring, checks
	/// objectives against the run counters, then schedules the end screen and the sky camera. From
	/// ten deaths on, LaunchNotificationPush is scheduled after 1 s. The rate prompt is scheduled
	/// after 3.5 s when the RateBox conditions are met.
	/// </summary>
	void FinishGameOver() {
		EffectOfDarkZoneQuit();
		m_viking.SetPlayerOutofDarkZone();
		scoringModel.OnGameOver();

		objectiveManager.CheckObjectiveDone(scoringModel.killRunCounter, scoringModel.headRunCounter, scoringModel.specialRunCounter, scoringModel.distanceRunCounter,
		                                    scoringModel.comboRunCounter, scoringModel.jumpRunCounter, scoringModel.quickRunCounter, scoringModel.reverseRunCounter,
		                                    scoringModel.closeRunCounter, scoringModel.longRunCounter, scoringModel.groupKillRunCounter);

		// Invoke looks methods up by name, so these strings must match the method names exactly.
		Invoke("DisplayEndScreen", timeBeforeEndScreen);
		Invoke("MoveCameraToSky", timeBeforeMoveToSky);
		AnalyticsManager.NewDesignEvent("Game:completed",GamePlayVariables.Instance.runTime);
		if (GamePlayVariables.Instance.deathCount >= 10) {
			Invoke("LaunchNotificationPush", 1f);
		}

		if (PaperPlaneTools.RateBox.Instance.CheckConditionsAreMet()) {
			Invoke("HandleRateBox", 3.5f);
		}
	}

	/// <summary>
	/// Public, for the revive flow once a revive is accepted. It restores what OnGameOver hid or
	/// stopped: the run flag, score HUD, pause access and camera following. It then recovers the
	/// player and world and turns the no-fall ground back on.
	/// </summary>
	public void OnReviveValidated(ReviveMenu.DeathType deathType) {
		GamePlayVariables.Instance.IsGameStarted = true;
		
		scoringViewManager.animator.SetTrigger("ShowScoreDirect");
		
		pauseHandler.gameObject.SetActive (true);
		pauseHandler.SetInteract (true);
		
		cameraFollowPlayer.CameraFollowingActive = true;
		
		//Restart Player and world :
		PlayerAndWorldRecover();
		
		noFallGround.StartGroundActive();

		pauseHandler.gameObject.SetActive (true);
		pauseCanvasGO.SetActive (true);
		pauseHandler.SetInteract (true);
	}

	/// <summary>
	/// Writes the run's coins, not TotalCoin, into the same coin text that UpdateCoinHUD counts in.
	/// </summary>
	public void SetCurrentCoinInHud() {
		scoringViewManager.coinText.text = scoringModel.currentCoin + "";
	}

	/// <summary>
	/// Declining the revive puts the bullet-time coefficient back to 1, then finishes the run.
	/// </summary>
	public void OnCancelRevive() {
		GamePlayVariables.Instance.CurrentBulletTimeCoef = 1f;
		FinishGameOver();
	}
	
	/// <summary>
	/// Asks a localized yes/no question first: yes opens the rate box, and no calls RejectDialog.
	/// The iOS options add the buttons negative then positive and mark positive as preferred.
	/// </summary>
	void HandleRateBox()
	{
		//Ask the player is he wants to rate :
		new PaperPlaneTools.Alert(
			LanguageManager.Instance.GetTextValue("RateboxPopupQuestionTitle"), string.Empty)
			.SetPositiveButton(
				LanguageManager.Instance.GetTextValue("Yes"),
				ShowRateBox)
			.SetNegativeButton(
				LanguageManager.Instance.GetTextValue("No"),
				PaperPlaneTools.RateBox.Instance.RejectDialog)
			.AddOptions(new PaperPlaneTools.AlertIOSOptions {                
				PreferableButton = PaperPlaneTools.Alert.ButtonType.Positive,
				ButtonsAddOrder = new [] { PaperPlaneTools.Alert.ButtonType.Negative, PaperPlaneTools.Alert.ButtonType.Positive }
			})
			.Show();
	}
	
	/// <summary>
	/// The localized texts are trimmed before becoming the rate box's default texts, then the box
	/// is shown.
	/// </summary>
	void ShowRateBox()
	{
		PaperPlaneTools.RateBox.Instance.DefaultTextSettings = new PaperPlaneTools.RateBoxTextSettings()
		{
			Title = LanguageManager.Instance.GetTextValue("RateboxTitle").Trim(),
			Message = LanguageManager.Instance.GetTextValue("RateboxMessage").Trim(),
			RateButtonTitle = LanguageManager.Instance.GetTextValue("RateboxButtonRate").Trim(),
			PostponeButtonTitle = LanguageManager.Instance.GetTextValue("RateboxButtonPostpone").Trim(),
			RejectButtonTitle = LanguageManager.Instance.GetTextValue("RateboxButtonReject").Trim()
		};
		
		PaperPlaneTools.RateBox.Instance.Show();
	}

	void LaunchNotificationPush()
	{
	}

	/// <summary>
	/// In the tutorial, damage does not end the run: the screen flashes, the world stops, and the
	/// tutorial manager handles recovery.
	/// </summary>
	void OnTakeDamageOnTutorial() {
		MenuManager.Instance.LaunchDeathFlash();
		worldStateController.StopMoving();
		tutorialManager.OntakeDamageOnTutorial();
	}


	#endregion 		//Events response

	#region FromOldMonoBehaviour

	void MoveCameraToSky() {
		cameraFollowPlayer.MoveToTheSky();
	}
	
	/// <summary>
	/// The end screen reports the new objective count, which replaces the manager's count directly.
	/// </summary>
	void OnObjectiveCountUp(int newCount) {
		objectiveManager.objectiveDoneCount = newCount;
	}
	
	/// <summary>
	/// Activates the end screen and fills it with objectives, coins, score and stats, then sends a
	/// gameOver analytics event and starts the animation. The run's coins are added to TotalCoin
	/// only at the very end, after SetCoin has received both values. With 30 run coins and a total
	/// of 100, the screen gets 30 and 100, and TotalCoin then becomes 130.
	/// </summary>
	void DisplayEndScreen() {
		endScreen.gameObject.SetActive(true);
		endScreen.GetObjectiveInfos(objectiveManager.CurrentObjectives, objectiveManager.objectiveDoneCount, characterSelect.objectiveCountTarget);

		// A new best score goes to the iCloud save when sync is enabled and to NewBestScore
		// otherwise; the listener is added each time this method runs.
		if (GamePlayVariables.Instance.ICloudSyncEnable) {
			endScreen.OnNewBestScore.AddListener(iCloudTools.SaveScoreOnTheCloud);
		}
		else {
			endScreen.OnNewBestScore.AddListener(NewBestScore);
		}
		endScreen.SetCoin(scoringModel.currentCoin, scoringModel.TotalCoin);
		endScreen.SetScore(scoringModel.currentScore, scoringModel.bestScore, scoringModel.previousBestScore);
		endScreen.SetStats(scoringModel.killRunCounter, scoringModel.headRunCounter, scoringModel.specialRunCounter, scoringModel.distanceRunCounter,
		                   scoringModel.comboRunCounter, scoringModel.killBestRunCounter, scoringModel.headBestRunCounter,
		                   scoringModel.specialBestRunCounter, scoringModel.distanceBestRunCounter, scoringModel.comboBestRunCounter);
		
		
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add("kills", scoringModel.killRunCounter);
		parameters.Add("headshots", scoringModel.headRunCounter);
		parameters.Add("specials", scoringModel.specialRunCounter);
		parameters.Add("distance", scoringModel.distanceRunCounter);
		parameters.Add("combo", scoringModel.comboRunCounter);
		parameters.Add("deaths", GamePlayVariables.Instance.deathCount);
		parameters.Add("runTime", GamePlayVariables.Instance.runTime);
		parameters.Add("jumpShots", scoringModel.jumpRunCounter);
		parameters.Add("quickShots", scoringModel.quickRunCounter);
		parameters.Add("reverseShots", scoringModel.reverseRunCounter);
		parameters.Add("closeShots", scoringModel.closeRunCounter);
		parameters.Add("longShots", scoringModel.longRunCounter);
		parameters.Add("GroupKills", scoringModel.groupKillRunCounter);
		parameters.Add("等级", objectiveManager.objectiveDoneCount);
		parameters.Add("Character", characterSelect.GetCharacterSelectedIndex());
		parameters.Add("runCoin", scoringModel.currentCoin);
		parameters.Add("TntLvl", GamePlayVariables.Instance.TntLvl);
		parameters.Add("GuideLvl", GamePlayVariables.Instance.GuideLvl);
		parameters.Add("MultipleLvl", GamePlayVariables.Instance.MultipleLvl);
		Analytics.CustomEvent("gameOver", parameters);

		endScreen.StartEndScreenAnimation();

		AnalyticsManager.NewDesignEvent("GameOver:Score", scoringModel.currentScore);
		AnalyticsManager.NewDesignEvent("GameOver:Distance", scoringModel.distanceRunCounter);
		// Logs the run's coins as a source of the Coins resource before they are added to the
		// total.
		AnalyticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", scoringModel.currentCoin, "Reward", "endOfGame");
		scoringModel.TotalCoin += scoringModel.currentCoin;
	}

	#region Report scores on game center


	/// <summary>
	/// Reports score, max combo and distance to three leaderboards through Unity's Social API, only
	/// when the local user is authenticated. Each report is independent, and results are logged
	/// only in debug mode.
	/// </summary>
	protected void ReportScoreOnLeaderboard(int currentScore , int combo_max, int distanceRunCounter) {
		if (Social.localUser.authenticated) {
			Social.ReportScore(currentScore, "YOUR_SCORE_LEADERBOARD_ID", (bool success) => {
				if (GamePlayVariables.Instance.debugMode) {
					Debug.Log(success ? "Reported score successfully" : "Failed to report score");
				}
			});
			Social.ReportScore(combo_max, "YOUR_COMBO_LEADERBOARD_ID", (bool success) => {
				if (GamePlayVariables.Instance.debugMode) {
					Debug.Log(success ? "Reported combo successfully" : "Failed to report combo");
				}
			});
			Social.ReportScore(distanceRunCounter, "YOUR_DISTANCE_LEADERBOARD_ID", (bool success) => {
				if (GamePlayVariables.Instance.debugMode) {
					Debug.Log(success ? "Reported distance successfully" : "Failed to report distance");
				}
			});
		} 
	}




	#endregion

	public void NewBestScore(int newBestScore) {
	}

	/// <summary>
	/// Stops the world and clears the camera target, so the camera no longer follows the character
	/// while it keeps walking (see OnWorldStopped).
	/// </summary>
	void OnGameSuccess() {
		worldStateController.StopMoving();
		cameraFollowPlayer.CameraTargetToFollow = null;
	}
	
	void OnScoringActionOccured(ScoringModel.ActionScoringData actionScoringData) {
		scoringModel.ProcessScoringAction( actionScoringData);
	}
	
	/// <summary>
	/// Counts the headshot in the all-time counter and plays a pooled headshot sound parented to
	/// this object.
	/// </summary>
	void OnHeadShotMade() {
		scoringModel.headTotalCounter++;
		GameObject soundForHead = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_shot_head, false);
		soundForHead.transform.SetParent(transform);
		soundForHead.transform.localPosition = Vector3.zero;
		soundForHead.GetComponent<SfxLauncher>().Play();
	}
	
	/// <summary>
	/// Spawns a HUD coin for each coin update from the model, at the world position it reports.
	/// </summary>
	void OnCoinUpdate(int coinValue, Vector3 pos) {
		scoringViewManager.SpawnCoin(coinValue, pos);
	}

	/// <summary>
	/// Follows the order UpdateCoinHUD expects: TotalCoin is lowered first, then the count runs
	/// with the negative difference. With TotalCoin 500 and price 100, TotalCoin becomes 400, and
	/// the HUD counts down from 500 by 1 per frame for 100 frames, since -100/70 truncates to -1.
	/// </summary>
	public void PayToRevive(int price) {
		AnalyticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", price, "Reward", "Revive");
		scoringModel.TotalCoin -= price;
		LaunchCoinUpdateCoroutine(-price);
	}
	
	/// <summary>
	/// Adds the run's coins to TotalCoin once more, without a HUD count. If DisplayEndScreen has
	/// already added them, 100 total plus 30 run coins reaches 160.
	/// </summary>
	public void DoubleEarnCoin()
	{
		scoringModel.TotalCoin += scoringModel.currentCoin;
	}

	/// <summary>
	/// StopAllCoroutines stops every coroutine on this component. That includes a count in
	/// progress, whose finish event then never fires, and OnLoadTexture if it is still waiting.
	/// </summary>
	public void LaunchCoinUpdateCoroutine(int coinDiff) {
		StopAllCoroutines();
		StartCoroutine(UpdateCoinHUD(coinDiff));
	}

	/// <summary>
	/// Counts the HUD coin text from (TotalCoin - coinDiff) up or down to TotalCoin. Callers must
	/// change TotalCoin first, then pass the signed difference. OnCoinUpdatedFinishEvent fires once
	/// the counter has settled.
	/// </summary>
	IEnumerator UpdateCoinHUD(int coinDiff) {
		scoringViewManager.coinText.text = (TotalCoin - coinDiff) + "";
		
		int coinDisplayed = TotalCoin - coinDiff;
		int remainingCoin = coinDiff;

		int coinStep = 0;
		// The step is about one seventieth of the difference, at least 1 in size. C# integer
		// division truncates toward zero, so 140 gives 2, 50 gives 0 raised to 1 by Max, and -50
		// gives 0 lowered to -1 by Min. A zero difference leaves the step at 0, skips the loop,
		// and still fires the finish event.
		if (remainingCoin > 0) {
			coinStep = Mathf.Max(remainingCoin / 70, 1);
		}
		else if (remainingCoin < 0) {
			coinStep = Mathf.Min(remainingCoin / 70, -1);
		}
		scoringViewManager.coinAnimator.SetTrigger("Update");
		
		// One step per frame. The step need not divide the difference: for 141 the step is 2 and
		// the remainder goes 141, 139 … 1, -1, so the last frame shows one coin past the target.
		while ((coinStep < 0 && remainingCoin < 0) || (coinStep > 0 && remainingCoin > 0)) {
			remainingCoin -= coinStep;
			coinDisplayed += coinStep;
			scoringViewManager.coinText.text = coinDisplayed + "";
			
			yield return null;
		}

		// The final text always shows TotalCoin, whatever the loop last displayed.
		scoringViewManager.coinText.text = TotalCoin + "";

		scoringViewManager.coinAnimator.SetTrigger("Idle");

		OnCoinUpdatedFinishEvent.Invoke();
	}
	
	/// <summary>
	/// Updates the score text and shows feedback for actions worth points. It then re-checks
	/// objectives against the run counters on every score update.
	/// </summary>
	void OnScoringUpdate(ScoringModel.ScoreUpdate scoreUpdate) {
		scoringViewManager.UpdateCurrentScore(scoreUpdate);
		
		if (scoreUpdate.actionScore != 0) {
			// Viewport coordinates run from 0 to 1 starting at the bottom-left, so scaling by the
			// canvas rect gives canvas units. On a 1080×1920 canvas, a viewport point of (0.5,
			// 0.25) becomes (540, 480, 0).
			Vector2 screenDimensions = new Vector2(canvasUI.rect.width , canvasUI.rect.height );
			Vector3 viewportPositionOfDamagable = Camera.main.WorldToViewportPoint(scoreUpdate.position);
			Vector3 damagablePos = new Vector3(screenDimensions.x * viewportPositionOfDamagable.x, screenDimensions.y * viewportPositionOfDamagable.y, 0);
			scoringViewManager.DisplayActionFeedback(scoreUpdate, damagablePos);
		}

		objectiveManager.CheckObjectiveDone(scoringModel.killRunCounter, scoringModel.headRunCounter, scoringModel.specialRunCounter, scoringModel.distanceRunCounter,
		                                    scoringModel.comboRunCounter, scoringModel.jumpRunCounter, scoringModel.quickRunCounter, scoringModel.reverseRunCounter,
		                                    scoringModel.closeRunCounter, scoringModel.longRunCounter, scoringModel.groupKillRunCounter);
	}

	void OnObjectiveDoneInGame(Objective obj) {
		scoringViewManager.DisplayObjectiveDone(obj.GetLabelDone());
		AnalyticsManager.NewDesignEvent("Game:Objective:" + obj.GetLabel());
	}
	
	void OnComboUpdate(int newConsecutiveShot) {
		if (m_viking != null) {
			Vector2 screenDimensions = new Vector2(Screen.width, Screen.height);
			Bounds vikingBounds =  m_viking.GetSpriteBounds();
			Vector3 vikingMiddle = vikingBounds.center;
			// Adding the y extent to the bounds centre gives the top middle of the sprite.
			vikingMiddle.y += vikingBounds.extents.y;
			Vector3 viewportPosition = Camera.main.WorldToViewportPoint( vikingMiddle + GamePlayVariables.Instance.scoringFeedbackOffset);
			Vector3 inGamePos = new Vector3(screenDimensions.x * viewportPosition.x, 
			                                screenDimensions.y * viewportPosition.y, 0);
			
			scoringViewManager.DisplayComboUpdateFeedback(newConsecutiveShot);
		}
	}

	void OnProjectileLost() {
		scoringModel.OnProjectileLost();
	}

	void OnBrickEmptied(int bonusPoints) {
		scoringModel.OnBrickEmptiedBonusPoints(bonusPoints);
	}

	void OnBonusPointsScored(int points) {
		scoringViewManager.DisplayGroupKill(points);
		// The flag tells the next dark zone exit that the zone was cleared, so the zero group-kill
		// feedback is not shown.
		darkZoneAllKill = true;
		// The dark-zone effect ends as soon as the zone is cleared, before the player leaves it,
		// and one group-kill achievement step is reported.
		EffectOfDarkZoneQuit();
		AchievementManager.Instance.ReportAchievementProgress(AchievementManager.achievementID.group_kill, 1, 1, true);
	}
	
	/// <summary>
	/// Power-ups are identified by their pooled prefab type, so the collected object must carry a
	/// PoolableObject.
	/// </summary>
	void OnPowerUpCollected(GameObject powerUpObject) {
		powerUpsModel.AddPowerUp(powerUpObject.GetComponent<PoolableObject>().PrefabType);
	}
	
	/// <summary>
	/// Hands the power-up to the character and updates the HUD panel with the model's duration for
	/// that type. It also plays the bonus sound and a selection haptic. Only bullet time changes
	/// state here, by turning on the easing in Update; types outside the four cases still get the
	/// sound and haptic.
	/// </summary>
	public void ActivatePowerUpEffect(PoolableObject.Types powerUpType) {
		if (m_viking != null) {
			m_viking.AddPowerUp(powerUpType);
		}
		
		switch (powerUpType) {
		case PoolableObject.Types.PowerUp_BulletTime:
			inBulletTime = true;

            GameObject bulletTimeStart = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_bulletTime_Intro, false);
            bulletTimeStart.GetComponent<SfxLauncher>().Play();
            
            powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.BulletTime, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_BulletTime));
			break;
		case PoolableObject.Types.PowerUp_MultipleShot:
			
			powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.MultipleShot, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_MultipleShot));
			break;
		case PoolableObject.Types.PowerUp_TNT:
			
			powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.Tnt, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_TNT));
			break;
		case PoolableObject.Types.PowerUp_Guide:
			
			powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.Guide, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_Guide));
			break;
		}
		
		GameObject bonusGet = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_bonus_get, false);
		bonusGet.GetComponent<SfxLauncher>().Play();

		HapticPlugin.PrepareAndPlay(HapticPlugin.Type.SelectionChange);

        // The bonus sound is parented to this object after Play has already been called.
        bonusGet.transform.SetParent(this.transform);
        bonusGet.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Refreshes the panel duration for a running power-up of one of the four types; other types
	/// are ignored.
	/// </summary>
	void UpdatePowerUpEffect(PoolableObject.Types powerUpType) {
		switch (powerUpType) {
		case PoolableObject.Types.PowerUp_BulletTime:
			powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.BulletTime, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_BulletTime));
			break;
		case PoolableObject.Types.PowerUp_MultipleShot:
			powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.MultipleShot, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_MultipleShot));
			break;
		case PoolableObject.Types.PowerUp_TNT:
			powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.Tnt, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_TNT));
			break;
		case PoolableObject.Types.PowerUp_Guide:
			powerUpPanel.UpdatePowerUpPanel(PowerUpPanel.PowerUpTypes.Guide, powerUpsModel.GetPowerUpDurationByType(PoolableObject.Types.PowerUp_Guide));
			break;
		}
	}
	
	/// <summary>
	/// Ending bullet time lets Update ease the coefficient and pitch back toward 1. Other types are
	/// only removed from the character.
	/// </summary>
	void OnPowerUpEffectTerminated(PoolableObject.Types terminatedPowerUpType) {
		if (m_viking != null) {
			m_viking.RemovePowerUp(terminatedPowerUpType);
		}

		if (terminatedPowerUpType == PoolableObject.Types.PowerUp_BulletTime) {
			inBulletTime = false;

			GameObject bulletTimeEnd = PoolManager.Instance.AudioPool.GetObjectForType(PoolableObject.Types.SFX_bulletTime_Outro, false);
			bulletTimeEnd.GetComponent<SfxLauncher>().Play();
		} else {
			// Just a damage bonus; nothing else to do
		}
	}


	/// <summary>
	/// Forwards the character's shots and jumps to the tutorial's events; both are wired in
	/// ChangeCurrentCharacterController.
	/// </summary>
	void OnVikingProjectileFired() {
		tutorialManager.OnArrowShotEvent.Invoke();
	}

	void OnPlayerJump() {
		tutorialManager.OnJumpShotEvent.Invoke();
	}

	void SetComboFeedbackPlayerRef() {
		scoringViewManager.GetComponentInChildren<ComboFeedback>().SetPlayerRef(m_viking.transform);
	}

	/// <summary>
	/// Makes the given controller current: the camera follows it, its state is recalculated, and
	/// its events are wired to this manager. Listeners on the previous controller are not removed
	/// here.
	/// </summary>
	public void ChangeCurrentCharacterController(ArcherCharacterStateController newCharacterController) {
		m_viking = newCharacterController;
		cameraFollowPlayer.CameraTargetToFollow = m_viking.gameObject;
		m_viking.CalculateCurrentState();

		m_viking.OnPlayerEnterDarkZoneEvent.AddListener(OnPlayerEnterDarkZone);
		m_viking.OnPlayerQuitDarkZoneEvent.AddListener(OnPlayerQuitDarkZone);
		m_viking.OnCharacterHasLandedEvent.AddListener(OnPlayerHasLanded);
		m_viking.OnCharacterIsDying.AddListener(OnGameOver);
		m_viking.ArcherBowStateController.OnProjectileFiredEvent.AddListener(OnVikingProjectileFired);
		m_viking.ArcherBowStateController.OnProjectileLostEvent.AddListener(OnProjectileLost);
		m_viking.OnPlayerJumpEvent.AddListener(OnPlayerJump);
	}
	
	/// <summary>
	/// Passes the character's landing height to the camera as its last landed position.
	/// </summary>
	void OnPlayerHasLanded()
	{
		cameraFollowPlayer.lastLandedPos = m_viking.lastLandedPosY;
	}

	/// <summary>
	/// Darkens the camera, switches the music to its dark-zone state, recolours the HUD and flags
	/// the scoring view. EffectOfDarkZoneQuit undoes the same four steps.
	/// </summary>
	void OnPlayerEnterDarkZone() {
		mainCameraEffect.GotoDark();
		loopLayerManager.EnterDarkZone();
		hudColorScript.ChangeHudColor(true);
		scoringViewManager.isInDarkZone = true;
	}

	/// <summary>
	/// Leaving the zone closes the effect; without a full clear it also shows a zero group kill.
	/// The flag is cleared for the next zone either way.
	/// </summary>
	void OnPlayerQuitDarkZone() {
		EffectOfDarkZoneQuit();
		if (!darkZoneAllKill) {
			scoringViewManager.DisplayGroupKill(0);
		}
		darkZoneAllKill = false;
	}

	/// <summary>
	/// Called on leaving a zone, on clearing one and in FinishGameOver, so it can run more than
	/// once for the same zone.
	/// </summary>
	void EffectOfDarkZoneQuit() {
		mainCameraEffect.GotoIdle();
		loopLayerManager.QuitDarkZone();
		hudColorScript.ChangeHudColor(false);
		scoringViewManager.isInDarkZone = false;
	}

	/// <summary>
	/// The combo multiplier is passed to the character and used directly as the music layer; for
	/// example, multiplier 3 selects layer 3.
	/// </summary>
	void OnMultiplierChanged(int multiplier) {
		m_viking.OnMultiplierChanged(multiplier);
		loopLayerManager.CurrentMusicLayer = multiplier;
	}

	#endregion
    
    /// <summary>
    /// Reads logo.png through a jar:file URL, a form that addresses a file inside the Android
    /// package. On success it builds a sprite over the whole texture with a centred pivot. The
    /// sprite goes on the SpriteRenderer at MeshUI/Logo when that object and component exist.
    /// </summary>
    IEnumerator OnLoadTexture()
    {
	    string jarPath = "jar:file://" + Application.dataPath + "!/assets/logo.png";
	    var textureRequest = new WWW(jarPath);
	    Debug.Log("sasa加载图片资源路径是" + jarPath);
	    yield return textureRequest;
	    if (textureRequest.isDone && textureRequest.error == null)
	    {
		    Texture2D newTexture = textureRequest.texture;
		    Sprite newSprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
                
		    Debug.Log("sasa图片资源加载成功");
		

		    if (GameObject.Find("MeshUI/Logo") != null &&
		        GameObject.Find("MeshUI/Logo").GetComponent<SpriteRenderer>() != null)
		    {
			    GameObject.Find("MeshUI/Logo").GetComponent<SpriteRenderer>().sprite = newSprite;
		    }
	    }
	    else
	    {
		    Debug.Log("lordetec--资源加载失败");
	    }
	    // Disposed on both paths once the request has finished.
	    textureRequest.Dispose();
    } 
}
