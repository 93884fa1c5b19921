using UnityEngine;
using System.Collections.Generic;

/*  GamePlayVariables.cs
 * 	Use this class to access game parameters while coding.
 */
public class GamePlayVariables : MonoBehaviour
{
	
	/// <summary>
	/// Single shared instance set in Awake; other scripts check it for null before reading it.
	/// </summary>
	public static GamePlayVariables Instance;
    
	public const string MUSIC_ENABLE = "MUSIC_ENABLE";
	public const string SFX_ENABLE = "SFX_ENABLE";
	public const string ICLOUD_SYNC_ENABLE = "ICLOUD_SYNC_ENABLE";
	public const string INVERT_TAP_AREA = "INVERT_TAP_AREA";
	public const string INVERT_SHOOT_DIRECTION = "INVERT_SHOOT_DIRECTION";
	/// <summary>
	/// This key string does not follow the upper-case pattern of the other keys, so any rename must
	/// keep the exact stored string or saved haptic settings are lost.
	/// </summary>
	public const string HAPTIC_ENABLE = "Settings.Haptics";
    public const string PLAYER_ALREADY_PLAYED = "PlayerAlreadyPlayed";
    public const string CONVERSION_PREMIUM_FREETOPLAY_DONE = "ConversionPremiumFreeToPlayDone";
    public const string BOOTSREFUNDCHECKDONE = "BootsRefundCheckDone";
    public const string SHOOT_HELPER_ENABLED = "SHOOT_HELPER_ENABLED";
    public const string GAME_VERSION = "GAME_VERSION";

    #region debug mode variables

    /// <summary>
    /// the id of the character to unlock
    /// </summary>
    [HideInInspector]
	public int CharacterToUnlockIndex;

    /// <summary>
    /// the time of gameplay in current session
    /// </summary>
    [HideInInspector]
    public float currentSessionPlayTime;
    
    [Header("Debug")]

    /// <summary>
    /// A boolean stating that the cheat mode is active (only available on computer)
    /// </summary>
    [Tooltip("A boolean stating that the cheat mode is active (only available on computer)")]
    public bool debugMode;

    public bool invincible;

    /// <summary>
    /// A boolean stating that the character will never die when falling down
    /// </summary>
    public bool noFallGroundActivated;
	public bool resetObjectiveSavedAtStart;
	public bool resetAllPlayerPrefAtStart;
	public bool resetAllPowerUpLevel;
	public bool resetAllPurchase;
	public debugVector debugShootTools;
	/// <summary>
	/// Debug starting values: Awake applies startBootsCount and startHookCount, only in debug mode;
	/// ObjectivesManager reads startObjectiveDone; startCoin is not read.
	/// </summary>
	public int startCoin;
	public int startObjectiveDone;
	public int startHookCount;
	public int startBootsCount;

    public PoolableObject firstBrickInstantiate;

    public PoolableObject onlyBrickInstantiated;

    #endregion

    #region Camera Follow Player Variables
    
    /// <summary>
    /// the camera offset relative to the target position
    /// </summary>
    [Space(20, order = -1)]
    [Tooltip("the camera offset relative to the target position")]
    [Header("Camera Follow Player variables")]
    public Vector3 offsetFromCenter;

    /// <summary>
    /// the anticipation value of the camera when the player falls down
    /// </summary>
    [Tooltip("the anticipation value of the camera when the player falls down")]
    public float downMovementForce;

    /// <summary>
    /// the lerp value so the camera doesn't follow the target too abruptly
    /// </summary>
    [Tooltip("the lerp value so the camera doesn't follow the target too abruptly")]
    public float defaultLerpSmoothForTargetFollowing = 1.5f;

    /// <summary>
    /// a softer version of the lerp when the viking dies
    /// </summary>
    [Tooltip("a softer version of the lerp when the viking dies")]
    public float softLerpSmoothForTargetFollowing = 1.2f;

    /// <summary>
    /// the offset the camera aims at on end screen
    /// </summary>
    [Tooltip("the offset the camera aims at on end screen")]
    public Vector2 moveToSkyDelta = new Vector2(0, 20);

    /// <summary>
    /// the lerp value when the camera doesn't have any target to follow
    /// </summary>
    [Tooltip("the lerp value when the camera doesn't have any target to follow")]
    public float defaultLerpSmoothForOtherMove = 1f;

    public float minHeightToMoveCameraUp = 4.7f;
	#endregion

	#region Character Select Variables
	
    /// <summary>
    /// A boolean stating that the tutorial has already been seen by the player
    /// </summary>
	[Space(20, order = -1)]    
	[Tooltip("A boolean stating the the tutorial has already been seen by the player")]
	[Header("Tutorial Variables")]
	[HideInInspector]
	public bool TutorialAlreadySeen;
    /// <summary>
    /// Force the display of the tutorial, even if it has already been seen
    /// </summary>
	[Tooltip("Force the display of the tutorial, even if it has already been seen")]
    public bool ForceTutorialDisplay;
    [Space(20, order = -1)]
    [Header("Character Select variables")]
    public List<int> ObjToUnlocks;
	#endregion
	
	#region Touch_N_Swipe variables
	public AnimationCurve LerpDampValueFromTouchSpeedCurve;
	public AnimationCurve JumpVerticalForceOverTimeCurve;
	public AnimationCurve nottTouchForceOnLerpCurve;
	public AnimationCurve nottJumpVerticalForceOverTimeCurve;
	public AnimationCurve crossBowTouchForceOnLerpCurve;

    /// <summary>
    /// the multiplier applied to the projectile gravity, to tweak its physics
    /// </summary>
    [Tooltip("the multiplier applied to the projectile gravity, to tweak its physics")]
    public float crossbowProjectileGravityMultiplier;

    public AnimationCurve crossbowJumpVerticalForceOverTimeCurve;
	public AnimationCurve berserkTouchForceOnLerpCurve;
	public AnimationCurve berserkJumpVerticalForceOverTimeCurve;
	public AnimationCurve oldManTouchForceOnLerpCurve;
	public AnimationCurve oldManJumpVerticalForceOverTimeCurve;
	public AnimationCurve armoredTouchForceOnLerpCurve;
	public AnimationCurve armoredJumpVerticalForceOverTimeCurve;	
	public AnimationCurve trollTouchForceOnLerpCurve;
	public AnimationCurve trollJumpVerticalForceOverTimeCurve;
	#endregion
	/// <summary>
	/// if true, the game saves the fact that the player has seen the tuto to not present it again later
	/// </summary>
	[Tooltip("if true, the game saves the fact that the player has seen the tuto to not present it again later")]	
	public bool playTutoOnlyOnce;
	/// <summary>
	/// The last selected character index
	/// </summary>
	public int lastPlayerCharacterIndex;


    #region Performance Variables

    /// <summary>
    /// An array where the index is the performance level, and the value the number of kills to reach the corresponding performance level
    /// </summary>
    [Tooltip("An array where the index is the performance level, and the value the number of kills to reach the corresponding performance level")]
	[Header("Performance Variables")]        
    public int[] performanceTimeSteps;

    /// <summary>
    /// the number of points lost (if negative) when the viking is killed
    /// </summary>
    [Tooltip("the number of points lost (if negative) when the viking is killed")]
    public int PerformancePointsForVikingDeath;

    /// <summary>
    /// the performance level at which the game starts (mostly used for testing, because it should be 0 otherwise)
    /// </summary>
    [Tooltip("the performance level at which the game starts (mostly used for testing, because it should be 0 otherwise)")]
    public int StartingPerformanceLevel;
	[HideInInspector]
	public int deathCount;
	[HideInInspector]
	public float runTime;
	[HideInInspector]
	public int reviveCount;
	#endregion
	
	#region Scoring Model Variables
	
	[Header("Scoring Levels")]
	public List<int> scoringSteps;
	
    /// <summary>
    /// the points multiplier for hitting an enemy from behind
    /// </summary>
    [Space(20, order = -1)]
    [Tooltip("the points multiplier for hitting an enemy from behind")]
    [Header("Scoring Model Variables")]
    public float backwardshotMultiplier = 1.5f;

    /// <summary>
    /// the points multiplier for hitting an enemy right after shooting
    /// </summary>
    public float quickShotMultiplier = 1.5f;

    /// <summary>
    /// the various distances to measure the long shots.
    /// </summary>
    [Tooltip("the various distances to measure the long shots.")]
    public int[] longshotDistanceSteps = new int[] { 0, 4, 14};

    /// <summary>
    /// the points multipliers for hitting an enemy from distance. The index follows the one from the longshotDistanceSteps array
    /// </summary>
    [Tooltip("the points multipliers for hitting an enemy from distance. The index follows the one from the longshotDistanceSteps array")]
    public float[] longshotMultipliers = new float[] {1.5f, 1f, 2f };

    /// <summary>
    /// the points multiplier for hitting an enemy while shooting in the air
    /// </summary>
    [Tooltip("the points multiplier for hitting an enemy while shooting in the air")]
    public float jumpshotMultiplier = 1.5f;

    /// <summary>
    /// the number of points earned for killing an enemy
    /// </summary>
    [Tooltip("the number of points earned for killing an enemy")]
    public int PerformancePointsForEnemyKill = 1;

    /// <summary>
    /// the number of points earned for saving a viking
    /// </summary>
    [Tooltip("the number of points earned for saving a viking")]
    public int PerformancePointsForVikingSaving = 5;

    /// <summary>
    /// the delay between each point scored as time goes by
    /// </summary>
    [Tooltip("the delay between each point scored as time goes by")]
    public float scoreOnTimeTic = 0.5f;

    public float quickShotTimer = 1f;

    /// <summary>
    /// the value is used in the lerp that the combo message uses to follow the character
    /// </summary>
    [Tooltip("the value is used in the lerp that the combo message uses to follow the character")]
    [Header("Scoring Display")]
    public float scoringComboDamping = 8;

    /// <summary>
    /// the visual offset of the scoring feedbacks UI elements
    /// </summary>
    [Tooltip("the visual offset of the scoring feedbacks UI elements")]
    public Vector3 scoringFeedbackOffset = new Vector3(0, 2, 0);

    /// <summary>
    /// the visual offset of the scoring combo UI element
    /// </summary>
    [Tooltip("the visual offset of the scoring combo UI element")]
    public Vector3 scoringComboOffset = new Vector3(0, 2, 0);

    

	public Color feedbackColor;
	public Color feedbackHeadshotColor;
	public Color feedbackDarkZoneColor;
	public Color objectiveColor;
	public List<Vector3> feedbackSizes;
	public List<int> comboLevels;
	public List<float> comboBonusLevels;

    /// <summary>
    /// the list of power ups duration. same for all powerUp.
    /// </summary>
    [Tooltip("the list of power ups duration. same for all powerUp.")]
    public float[] powerUpsDuration;

    public float comboFactor = 0.05f;
    #endregion
    #region HUD Colors
    [Space(20, order = -1)]
    [Header("HUD Colors")]
    public Color defaultColor;
    public Color darkZoneColor;
    #endregion
    #region End screen
    public float runTimeMinimumToVideo=5f;
	#endregion
	#region IsoSpriteBrickFactory variables
	/// <summary>
	/// the difficulty delta used by the brick factory to select a new brick to spawn. The factory tries to select a brick which difficulty is set between (current difficulty - baseDifficultyDelta) and (current difficulty).
	/// </summary>
	[Space(20, order = -1)]    
	[Tooltip("the difficulty delta used by the brick factory to select a new brick to spawn. The factory tries to select a brick which difficulty is set between (current difficulty - baseDifficultyDelta) and (current difficulty).")]
	[Header("World Brick Prefab Factory Variables")]
	public int baseDifficultyDelta = 1;	
	#endregion

    #region GenericArcherBowStateController

    /// <summary>
    /// the distance threshold to exclude a forcing coming from a too small gesture
    /// </summary>
    [Space(20, order = -1)]
    [Header("Generic Archer Bow State Controller Variables")]        
    public float deadZoneDistance = 1f;

    /// <summary>
    /// the default dumping applied to lerp the touch position to the bow, so it follows the touch with a smooth way
    /// </summary>
    public float touchLerpDamping = 12f;

    /// <summary>
    /// the delay to wait between two shots
    /// </summary>
    [Tooltip("the delay to wait between two shots")]
    public float minDelayBetweenShots = 1f;

    /// <summary>
    /// the force multiplier to apply to the touch gesture to calculate the force of the shot
    /// </summary>
    [Tooltip("the force multiplier to apply to the touch gesture to calculate the force of the shot")]
    public Vector2 forceMultiplier = new Vector2(1f, 1f);

    /// <summary>
    /// the max force, to cap the strength of the shot
    /// </summary>
    [Tooltip("the max force, to cap the strength of the shot")]
    public float maxBowForce = 1.5f;

    /// <summary>
    /// the multiplier applied to the projectile gravity, to tweak its physics
    /// </summary>
    [Tooltip("the multiplier applied to the projectile gravity, to tweak its physics")]
    public float projectileGravityMultiplier = 1f;

    /// <summary>
    /// the offset to apply to the projectile when it is instanciated, so it appears at the right place in front of the archer (Actually : change by the script : OffsetSetByPosition.cs) 
    /// </summary>
    [Tooltip("the offset to apply to the projectile when it is instanciated, so it appears at the right place in front of the archer (Actually : change by the script : OffsetSetByPosition.cs) ")]
    public Vector2 arrowLaunchOffset = new Vector2(0, 0);

    #endregion

    #region Archer Trajectory Prediction Variables

    /// <summary>
    /// the gap between two points of the prediction trajectory
    /// </summary>
    [Tooltip("the gap between two points of the prediction trajectory")]
    [Header("Archer Trajectory Prediction Variables")]
    public float predictionPointsGapFactor = 1f;

    /// <summary>
    /// the alpha value of the prediction trajectory points
    /// </summary>
    [Tooltip("the alpha value of the prediction trajectory points")]
    public float baseTrajectoryPointAlpha = 1f;

    /// <summary>
    /// the number of points displayed in the prediction trajectory
    /// </summary>
    [Tooltip("the number of points displayed in the prediction trajectory")]
    public int predictionPointsNumber = 10;

    /// <summary>
    /// the multiplier applied to the bow force on iPad (because they are bigger and need more forcing)
    /// </summary>
    public float iPadRatioForceCoef = 1.6f;

    #endregion



    #region Archers variables

    #region Nott Archer Variables

    /// <summary>
    /// the delay to wait between two shots
    /// </summary>
    [Tooltip("the delay to wait between two shots")]
    [Space(15, order = -1)]
    [Header("Nott Archer Bow State Controller Variables")]        
    public float nottMinDelayBetweenShots = 0.15f;

    /// <summary>
    /// the force multiplier to apply to the touch gesture to calculate the force of the shot
    /// </summary>
    [Tooltip("the force multiplier to apply to the touch gesture to calculate the force of the shot")]
    public Vector2 nottForceMultiplier = new Vector2(300f, 150f);

    /// <summary>
    /// the max force, to cap the strength of the shot
    /// </summary>
    [Tooltip("the max force, to cap the strength of the shot")]
    public float nottMaxBowForce = 42.42f;

    /// <summary>
    /// the multiplier applied to the projectile gravity, to tweak its physics
    /// </summary>
    [Tooltip("the multiplier applied to the projectile gravity, to tweak its physics")]
    public float nottProjectileGravityMultiplier = 1f;
    #endregion

    #region Crossbow Archer Variables

    /// <summary>
    /// the delay to wait between two shots
    /// </summary>
    [Tooltip("the delay to wait between two shots")]
    [Header("Crossbow Archer Bow State Controller Variables")]        
    public float crossbowMinDelayBetweenShots = 0.17f;

    /// <summary>
    /// the force multiplier to apply to the touch gesture to calculate the force of the shot
    /// </summary>
    [Tooltip("the force multiplier to apply to the touch gesture to calculate the force of the shot")]
    public Vector2 crossbowForceMultiplier = new Vector2(1500f, 0f);

    /// <summary>
    /// the max force, to cap the strength of the shot
    /// </summary>
    [Tooltip("the max force, to cap the strength of the shot")]
    public float crossbowMaxBowForce = 50f;
    #endregion





    #region berserk Archer Variables

    /// <summary>
    /// the delay to wait between two shots
    /// </summary>
    [Tooltip("the delay to wait between two shots")]
    [Header("berserk Archer Bow State Controller Variables")]        
    public float berserkMinDelayBetweenShots = 0.15f;

    /// <summary>
    /// the force multiplier to apply to the touch gesture to calculate the force of the shot
    /// </summary>
    [Tooltip("the force multiplier to apply to the touch gesture to calculate the force of the shot")]
    public Vector2 berserkForceMultiplier = new Vector2(300f, 150f);

    /// <summary>
    /// the max force, to cap the strength of the shot
    /// </summary>
    [Tooltip("the max force, to cap the strength of the shot")]
    public float berserkMaxBowForce = 42.42f;

    /// <summary>
    /// the multiplier applied to the projectile gravity, to tweak its physics
    /// </summary>
    [Tooltip("the multiplier applied to the projectile gravity, to tweak its physics")]
    public float berserkProjectileGravityMultiplier = 1f;
    #endregion






    #region oldMan Archer Variables

    /// <summary>
    /// the delay to wait between two shots
    /// </summary>
    [Tooltip("the delay to wait between two shots")]
    [Header("oldMan Archer Bow State Controller Variables")]        
    public float oldManMinDelayBetweenShots = 0.15f;

    /// <summary>
    /// the force multiplier to apply to the touch gesture to calculate the force of the shot
    /// </summary>
    [Tooltip("the force multiplier to apply to the touch gesture to calculate the force of the shot")]
    public Vector2 oldManForceMultiplier = new Vector2(300f, 150f);

    /// <summary>
    /// the max force, to cap the strength of the shot
    /// </summary>
    [Tooltip("the max force, to cap the strength of the shot")]
    public float oldManMaxBowForce = 42.42f;

    /// <summary>
    /// the multiplier applied to the projectile gravity, to tweak its physics
    /// </summary>
    [Tooltip("the multiplier applied to the projectile gravity, to tweak its physics")]
    public float oldManProjectileGravityMultiplier = 1f;
    #endregion






    #region armored Archer Variables

    /// <summary>
    /// the delay to wait between two shots
    /// </summary>
    [Tooltip("the delay to wait between two shots")]
    [Header("armored Archer Bow State Controller Variables")]        
    public float armoredMinDelayBetweenShots = 0.15f;

    /// <summary>
    /// the force multiplier to apply to the touch gesture to calculate the force of the shot
    /// </summary>
    [Tooltip("the force multiplier to apply to the touch gesture to calculate the force of the shot")]
    public Vector2 armoredForceMultiplier = new Vector2(300f, 150f);

    /// <summary>
    /// the max force, to cap the strength of the shot
    /// </summary>
    [Tooltip("the max force, to cap the strength of the shot")]
    public float armoredMaxBowForce = 42.42f;

    /// <summary>
    /// the multiplier applied to the projectile gravity, to tweak its physics
    /// </summary>
    [Tooltip("the multiplier applied to the projectile gravity, to tweak its physics")]
    public float armoredProjectileGravityMultiplier = 1f;
    #endregion






    #region troll Archer Variables

    /// <summary>
    /// the delay to wait between two shots
    /// </summary>
    [Tooltip("the delay to wait between two shots")]
    [Header("troll Archer Bow State Controller Variables")]        
    public float trollMinDelayBetweenShots = 0.15f;

    /// <summary>
    /// the force multiplier to apply to the touch gesture to calculate the force of the shot
    /// </summary>
    [Tooltip("the force multiplier to apply to the touch gesture to calculate the force of the shot")]
    public Vector2 trollForceMultiplier = new Vector2(300f, 150f);

    /// <summary>
    /// the max force, to cap the strength of the shot
    /// </summary>
    [Tooltip("the max force, to cap the strength of the shot")]
    public float trollMaxBowForce = 42.42f;

    /// <summary>
    /// the multiplier applied to the projectile gravity, to tweak its physics
    /// </summary>
    [Tooltip("the multiplier applied to the projectile gravity, to tweak its physics")]
    public float trollProjectileGravityMultiplier = 1f;
    #endregion



    #endregion

    #region GameManager variables


    /// <summary>
    /// the delay between the game over and the display of the end screen
    /// </summary>
    [Space(20, order = -1)]
    [Tooltip("the delay between the game over and the display of the end screen")]
    [Header("Game Manager Variables")]        
    public float timeBeforeEndScreen = 1f;

    /// <summary>
    /// the delay between the game over and the camera move towards the sky
    /// </summary>
    [Tooltip("the delay between the game over and the camera move towards the sky")]
    public float timeBeforeMoveToSky = 1f;

    /// <summary>
    /// the delay between the end of the tutorial and the actual start of the game
    /// </summary>
    [Tooltip("the delay between the end of the tutorial and the actual start of the game")]
    public float delayBetweenTutoAndStart = 1f;
    #endregion


    #region World Variables
    /// <summary>
    /// A boolean stating that the game should start without displaying the home menu. Mostly used when clicking Retry after a Game Over
    /// </summary>
    [Tooltip("A boolean stating that the game should start without displaying the home menu. Mostly used when clicking Retry after a Game Over")]
	public bool QuickStartOnLoad;
	/// <summary>
	/// A boolean stating that the game is started (aka we are not in the home menu or tutorial anymore)
	/// </summary>
	[Tooltip("A boolean stating that the game is started (aka we are not in the home menu or tutorial anymore)")]	
	public bool IsGameStarted;

    /// <summary>
    /// the direction the world moves towards
    /// </summary>
    [Space(20, order = -1)]
    [Tooltip("the direction the world moves towards")]
    [Header("World Variables")]        
    public Vector3 WorldMoveDirection = Vector3.left;
	public bool WorldIsMoving;

    /// <summary>
    /// Applied to Time.timeScale every frame only while debugMode is on and a game is running, so
    /// in debug mode it overrides any other timeScale change made during play.
    /// </summary>
    [Range(0, 2)]
	public float timeScale = 1;

    /// <summary>
    /// the speed of the world
    /// </summary>
    [Tooltip("the speed of the world")]
    public float WorldSpeed = 1;

    /// <summary>
    /// the gravity of the world
    /// </summary>
    [Tooltip("the gravity of the world")]
    public float WorldGravity = 1;
	public float baseGroundYPos = 0.84f;
	#endregion

	#region Character variables
	/// <summary>
	/// the vertical strength applied to the character when the player started touching the screen for a jump
	/// </summary>
	[Space(20, order = -1)]    
	[Tooltip("the vertical strength applied to the character when the player started touching the screen for a jump")]
	[Header("Character Variables")]    
	public float VikingJumpInitialStrength = 8f;

    /// <summary>
    /// the acceleration of the vertical strength each seconds while the player keeps touching the screen during a jump
    /// </summary>
    [Tooltip("the acceleration of the vertical strength each seconds while the player keeps touching the screen during a jump")]
    public float VikingJumpAccelerationPerSeconds = 20f;

    /// <summary>
    /// the max vertical strength the character can reach while jumping
    /// </summary>
    [Tooltip("the max vertical strength the character can reach while jumping")]
	public float VikingMaxJumpStrength = 20f;

    /// <summary>
    /// the value at which the jump is set when the player releases the touch on screen (if above) or when the max is reached
    /// </summary>
    [Tooltip("the value at which the jump is set when the player releases the touch on screen (if above) or when the max is reached")]
	public float VikingCappedJumpStrength = 16f;
	#endregion
	#region Power Ups
    /// <summary>
    /// the factor to apply to the global Timle.TimeScale when entering bullet time
    /// </summary>
    [Space(20, order = -1)]
    [Tooltip("the factor to apply to the global Timle.TimeScale when entering bullet time")]
    [Header("Power Ups")]    
    public float BulletTimePowerUpTimeScaleFactor = 0.5f;

    /// <summary>
    /// the current time scale factor, as it is using a lerp calculation to go from the default one (1.0f) to the BulletTimePowerUpTimeScaleFactor
    /// </summary>
    [Tooltip("the current time scale factor, as it is using a lerp calculation to go from the default one (1.0f) to the BulletTimePowerUpTimeScaleFactor")]
    public float CurrentBulletTimeCoef = 1.0f;

    /// <summary>
    /// the number of additional shot when getting the 'multiple shots' power-up
    /// </summary>
    [Tooltip("the number of additional shot when getting the 'multiple shots' power-up")]
    public int MultipleShotPowerUpNbAdditionalShots = 2;

    /// <summary>
    /// the angle between the prediction trajectory of each shots when 'multiple shots' power-up is active
    /// </summary>
    [Tooltip("the angle between the prediction trajectory of each shots when 'multiple shots' power-up is active")]
    public float MultipleShotPowerUpDeltaAngle = 10;

    /// <summary>
    /// the number of points to display in the prediction trajectory when the 'guided shot' power-up is active
    /// </summary>
    [Tooltip("the number of points to display in the prediction trajectory when the 'guided shot' power-up is active")]
    public int GuidedShotPowerUpNbPredicitonPoints = 15;

    /// <summary>
    /// the radius of the explosion when the 'TNT' power-up is active
    /// </summary>
    [Tooltip("the radius of the explosion when the 'TNT' power-up is active")]
    public float TntExplosionRadius = 10;

    public float HammerExplosionRadius = 5;
	[Space(20, order = -1)]
	[Header("Shop")]
	public List<int> tntUpgradePrices;
	public List<int> guideUpgradePrices;
	public List<int> tripleUpgradePrices;
	public int hookPrice;
	public int bootsPrice;
	#endregion
	#region Audio
	[Space(20, order = -1)]
	[Header("Audio")]
	public float fadeSpeed=3f;
	#endregion
	
	#region Various

    /// <summary>
    /// The screen resolution used as a reference to scale and place some UI elements
    /// </summary>
    [Space(20, order = -1)]
    [Tooltip("The screen resolution used as a reference to scale and place some UI elements")]
    [Header("Various Variables")]
    public Vector2 RefScreenSize=new Vector2(1280,720);
	
	/// <summary>
	/// Starting revive price; currentRevivePrice begins at the same 600 and is hidden from the
	/// Inspector because it changes at runtime.
	/// </summary>
	public int initRevivePrice=600;
	[HideInInspector]
	public int currentRevivePrice=600;
	public float coinDoublerPrice=3.9f;
	public int rewardedVideoEarnCoin=300;
    [HideInInspector]
    public int bulletTimeLvl = 2;
    public int gameVersion = 1;
    #endregion

    #region Ads
    public int reviveAdCount;
    #endregion Ads


    public bool PlayerAlreadyPlayedThisGame
    {
        get
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so every bool setting below reads
            // false until it has been saved; only 1 counts as true.
            return PlayerPrefs.GetInt(PLAYER_ALREADY_PLAYED) == 1;
        }

        set
        {
            PlayerPrefs.SetInt(PLAYER_ALREADY_PLAYED, value ? 1 : 0);
        }
    }

    public int GameVersion
    {
        get
        {
            // Returns 0 when no version has been stored yet, which is different from the
            // serialized gameVersion field that defaults to 1.
            return PlayerPrefs.GetInt(GAME_VERSION);
        }

        set
        {           
            PlayerPrefs.SetInt(GAME_VERSION, value);
        }
    }

    public bool CheckPremiumFreeToPlayDone
    {
        get
        {
            return PlayerPrefs.GetInt(CONVERSION_PREMIUM_FREETOPLAY_DONE) == 1;
        }

        set
        {
            int val = value ? 1 : 0;
            PlayerPrefs.SetInt(CONVERSION_PREMIUM_FREETOPLAY_DONE, val);
        }
    }

    public bool BootsHooksToRefundCheckDone
    {
        get
        {
            return PlayerPrefs.GetInt(BOOTSREFUNDCHECKDONE) == 1;
        }

        set
        {
            int val = value ? 1 : 0;
            PlayerPrefs.SetInt(BOOTSREFUNDCHECKDONE, val);
        }
    }

    public bool MusicEnable
	{
		get 
		{
			return PlayerPrefs.GetInt(MUSIC_ENABLE) == 1;
		}
		
		set 
		{
			PlayerPrefs.SetInt (MUSIC_ENABLE, value ? 1 : 0);
		}
	}

    public bool ShootHelperEnable
    {
        get
        {
            return PlayerPrefs.GetInt(SHOOT_HELPER_ENABLED) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(SHOOT_HELPER_ENABLED, value ? 1 : 0);
        }
    }

    public bool SfxEnable
	{
		get 
		{
			return PlayerPrefs.GetInt( SFX_ENABLE) == 1;
		}
		
		set 
		{
			PlayerPrefs.SetInt (SFX_ENABLE, value ? 1 : 0);
		}
	}
	
	public bool ICloudSyncEnable
	{
		get 
		{
			return PlayerPrefs.GetInt(ICLOUD_SYNC_ENABLE) == 1;
		}
		
		set 
		{
			PlayerPrefs.SetInt (ICLOUD_SYNC_ENABLE, value ? 1 : 0);
		}
	}
	
	public bool HapticEnable
	{
		get 
		{
			return PlayerPrefs.GetInt(HAPTIC_ENABLE) == 1;
		}
		
		set 
		{
			PlayerPrefs.SetInt (HAPTIC_ENABLE, value ? 1 : 0);
		}
	}

	public bool InverTapArea
	{
		get 
		{
			return PlayerPrefs.GetInt(INVERT_TAP_AREA) == 1;
		}
		
		set 
		{
			PlayerPrefs.SetInt (INVERT_TAP_AREA, value ? 1 : 0);
		}
	}

    public bool InvertShootDirection
    {
        get
        {
            
            return PlayerPrefs.GetInt(INVERT_SHOOT_DIRECTION) == 1;
        }

        set
        {
            PlayerPrefs.SetInt(INVERT_SHOOT_DIRECTION, value ? 1 : 0);
        }
    }


   


	public int TntLvl
	{
		get
		{
            // The shop level and count keys are plain literals, not constants; each getter and
            // setter must use the identical string.
            return PlayerPrefs.GetInt("TNT_SHOP_LVL");
		}
		set 
		{
            PlayerPrefs.SetInt("TNT_SHOP_LVL", value);
		}
	}
	public int GuideLvl
	{
		get
		{
            return PlayerPrefs.GetInt("GUIDE_SHOP_LVL");
		}
		set 
		{
            PlayerPrefs.SetInt("GUIDE_SHOP_LVL", value);
		}
	}
	public int MultipleLvl
	{
		get
		{
            return PlayerPrefs.GetInt("TRIPLE_SHOP_LVL");
		}
		set 
		{
            PlayerPrefs.SetInt("TRIPLE_SHOP_LVL", value);
		}
	}

	public int HookCount
	{
		get
		{
           return PlayerPrefs.GetInt("HOOK_COUNT");
		}
		set 
		{
            PlayerPrefs.SetInt("HOOK_COUNT", value);
		}
	}
	
	public int BootsCount
	{
		get
		{
            return PlayerPrefs.GetInt("BOOTS_COUNT");
		}
		set 
		{
            PlayerPrefs.SetInt("BOOTS_COUNT", value);
        }
	}


    public bool CoinDoublerActive
    {
        get
        {
                return PlayerPrefs.GetInt("COIN_DOUBLER_ACTIVE") == 1;
        }

        set
        {          
            PlayerPrefs.SetInt("COIN_DOUBLER_ACTIVE", value ? 1 : 0);
        }
    }

    public bool NoAdsActive
    {
        get
        {
            // Unlike the other settings, this flag is kept through SPrefs rather than PlayerPrefs,
            // and a missing key is written as false on first read, so the getter has a side
            // effect.
            if(SPrefs.HasKey("NO_ADS_ACTIVE"))
            {
                return SPrefs.GetBool("NO_ADS_ACTIVE");
            }
            else
            {
                SPrefs.SetBool("NO_ADS_ACTIVE", false);
                return false;
            }
        }

        set
        {
            SPrefs.SetBool("NO_ADS_ACTIVE", value);
        }
    }


    #region UnityMethods

    void Awake()
    {
        currentSessionPlayTime = 0;
        // An aspect ratio wider than 1.6 (for example 1920/1080 ≈ 1.78) resets the force
        // coefficient to 1; the default 1.6 stays only on squarer screens such as 4:3 ≈ 1.33.
        if((float)Screen.width / Screen.height > 1.6f)
        {
            iPadRatioForceCoef = 1;
        }
        // The first instance survives scene loads; any later copy destroys its own GameObject. The
        // code after this still runs on the duplicate during this Awake, so its PlayerPrefs writes
        // still happen.
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

		// In release builds these Inspector values are overridden, so the tutorial is never forced
		// and its seen state is always saved.
		if(!Debug.isDebugBuild)
		{
            ForceTutorialDisplay = false;
            playTutoOnlyOnce = true;
		}

        if(debugMode)
        {
            if(resetAllPowerUpLevel)
            {
                GuideLvl = 0;
                MultipleLvl = 0;
                TntLvl = 0;

                // The flag is cleared so the reset runs once; because this changes the field at
                // runtime, in the editor it does not persist after play mode ends.
                resetAllPowerUpLevel = false;
            }
            if(resetAllPurchase)
            {
                CoinDoublerActive = false;
                NoAdsActive = false;

                resetAllPurchase = false;
            }
            // In debug mode, counts are overwritten on every launch, replacing any saved boots and
            // hooks.
            BootsCount = startBootsCount;
            HookCount = startHookCount;
        }

        // Music, sound effects and haptics default to on only when no value has ever been saved;
        // an explicit off choice is kept.
        if (!PlayerPrefs.HasKey(MUSIC_ENABLE))
        {
            MusicEnable = true;
        }
        if (!PlayerPrefs.HasKey( SFX_ENABLE))
        {
            SfxEnable = true;
        }
        if (!PlayerPrefs.HasKey( HAPTIC_ENABLE))
        {
            HapticEnable = true;
        }
    }

    void Update()
    {
        if (IsGameStarted)
        {
            // Both timers advance with scaled deltaTime, so bullet time or a zero timeScale slows
            // or stops them.
            runTime += Time.deltaTime;
            currentSessionPlayTime += Time.deltaTime;
            if(debugMode)
            {
                Time.timeScale = timeScale;            
            }
        }
    }
    #endregion UnityMethods

    /// <summary>
    /// load cloud data from iCloud (on iPhone)
    /// </summary>
    public void loadCloudData()
    {
        iCloudTools.LoadData();
    }

}
