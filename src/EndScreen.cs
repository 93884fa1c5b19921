/*
 * Drives the end-of-round results screen. It shows the score, each stat against its best, the
 * coins gained and objective progress, and it handles retry, quit, shop and coin-doubling
 * rewarded-ad actions. Other code feeds it through SetScore, SetCoin, SetStats and
 * GetObjectiveInfos. StartEndScreenAnimation then raises the canvas above the rest, enables the
 * buttons and fires the Animator's Start trigger. _currentCoin, _totalCoin and _videoWatched are
 * shared by SetCoin, EnableButtons and CoinUpdateCoroutine; together they decide whether doubling
 * is offered and what the coin counter shows. Coin and level text live on a separate
 * ScoringViewManager that is looked up by tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AdsManagement;

public class EndScreen : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; later copies destroy their own GameObject.
    /// </summary>
    public static EndScreen Instance;

    private const string BEST_SCORE_TEXT = "BEST: ";
    private const string NEW_BEST_ALERT_TEXT = "NEW BEST: ";

    [HideInInspector] public UnityEvent OnRestartButtonClicked = new UnityEvent();
    [HideInInspector] public UnityEvent OnQuitButtonClicked = new UnityEvent();
    [HideInInspector] public IntUnityEvent OnObjectiveCountUpEvent = new IntUnityEvent();
    [HideInInspector] public IntUnityEvent OnNewBestScore = new IntUnityEvent();

    private GraphicRaycaster _graphicRaycaster;
    /// <summary>
    /// Cached on first read, so GetComponent runs only once.
    /// </summary>
    public GraphicRaycaster GraphicRaycaster
    {
        get
        {
            if (_graphicRaycaster == null)
            {
                _graphicRaycaster = GetComponent<GraphicRaycaster>();
            }
            return _graphicRaycaster;
        }
    }

    [SerializeField] private Animator popUpVideoRewardAnimator;
    [SerializeField] private Button leaderboardButton;
    [SerializeField] private Button retryButton;
    [SerializeField] private Button quitButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button shopButton;
    [SerializeField] private Button doublerCoinButton;
    [SerializeField] private Text currentScoreText;
    [SerializeField] private Text bestScoreText;
    [SerializeField] private Text gainedCoinText;
    private int currentScore;
    [Header("Stats")]
    [SerializeField] private Text killsCount;
    [SerializeField] private Text headCount;
    [SerializeField] private Text specialCount;
    [SerializeField] private Text distanceCount;
    [SerializeField] private Text comboCount;
    [Header("Best")]
    [SerializeField] private Text killsBestCount;
    [SerializeField] private Text headBestCount;
    [SerializeField] private Text specialBestCount;
    [SerializeField] private Text distanceBestCount;
    [SerializeField] private Text comboBestCount;
    [SerializeField] private Canvas _shopUICanvas;

    private Animator _endAnimator;
    private Canvas _canvas;

    [SerializeField] private List<Objective> _objectiveList;
    private int _objectiveCount = 1;
    private ScoringViewManager _scoringView;
    /// <summary>
    /// Found by the "ScoringUI" tag on first access and then cached; without such an object this
    /// getter throws.
    /// </summary>
    private ScoringViewManager ScoringView
    {
        get
        {
            if (_scoringView == null)
            {
                _scoringView = GameObject.FindGameObjectWithTag("ScoringUI").GetComponent<ScoringViewManager>();
            }
            return _scoringView;
        }
    }

    private int _currentCoin = 0;
    private int _totalCoin = 0;
    /// <summary>
    /// Set once the doubling video was watched or turned out to be unavailable; EnableButtons keeps
    /// the doubler button off while it is true. StartEndScreenAnimation clears it each round.
    /// </summary>
    bool _videoWatched = false;
    [SerializeField] private Image VikingStone;
    [SerializeField] private List<Sprite> stoneTextures;

    /// <summary>
    /// Enables the Escape shortcut to retry; only HighlightRetryButton sets it.
    /// </summary>
    private bool _listenToBackButton = false;

    /// <summary>
    /// Counts end screens shown since the last rewarded doubling; StartEndScreenAnimation
    /// increments it and both reward paths reset it to 0.
    /// </summary>
    private int _partyPlayedCount;
    public int PartyPlayedCount
    {
        get
        {
            return _partyPlayedCount;
        }
        set
        {
            _partyPlayedCount = value;
        }
    }


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Keeps the screen alive across scene loads so its events and state persist between
            // rounds.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        _endAnimator = GetComponent<Animator>();
        _canvas = GetComponent<Canvas>();
        IronSource.Agent.loadInterstitial();
        // The quit handler is private, so it is wired here in code rather than from the Inspector.
        quitButton.onClick.AddListener(OnClickQuit);
    }

    void Update()
    {
        if(_listenToBackButton && Input.GetKeyDown(KeyCode.Escape))
        {
            OnClickRestart();
        }
    }

    /// <summary>
    /// The label starts with "NEW BEST: " only when the best strictly rose. For example, previous
    /// 100 and new best 150 gives "NEW BEST: 150" and raises OnNewBestScore(150); equal values give
    /// "BEST: 150" and raise no event.
    /// </summary>
    public void SetScore(int currentScore, int newBestScore, int previousBestScore)
    {
        currentScoreText.text = currentScore.ToString();

        if(newBestScore > previousBestScore)
        {
            bestScoreText.text = NEW_BEST_ALERT_TEXT;
            OnNewBestScore.Invoke(newBestScore);
        }
        else
        {
            bestScoreText.text = BEST_SCORE_TEXT;
        }

        bestScoreText.text += newBestScore;
    }

    /// <summary>
    /// Stores the round's gain and the balance for the later count-up, and writes them straight to
    /// the scoring view.
    /// </summary>
    public void SetCoin(int currentCoin , int totalCoin)
    {
        _currentCoin = currentCoin;
        _totalCoin = totalCoin;

        ScoringView.coinText.text = _totalCoin.ToString();
        ScoringView.gainedCoinText.text = string.Format("+ {0}", _currentCoin);
    }

    /// <summary>
    /// Each best label shows the larger of the round value and the stored best; on a tie the stored
    /// best is shown, which is the same number.
    /// </summary>
    public void SetStats(int kills, int head, int special, int distance, int combo, int killBest, int headBest, int specialBest, int distanceBest, int comboBest )
    {
        killsCount.text = kills.ToString();
        headCount.text = head.ToString();
        specialCount.text = special.ToString();
        distanceCount.text = distance.ToString();
        comboCount.text = combo.ToString();

        if(kills > killBest)
        {
            killsBestCount.text = kills.ToString();
        }
        else
        {
            killsBestCount.text = killBest.ToString();
        }

        if (head > headBest)
        {
            headBestCount.text = head.ToString();
        }
        else
        {
            headBestCount.text = headBest.ToString();
        }

        if (special > specialBest)
        {
            specialBestCount.text = special.ToString();
        }
        else
        {
            specialBestCount.text = specialBest.ToString();
        }

        if (distance > distanceBest)
        {
            distanceBestCount.text = distance.ToString();
        }
        else
        {
            distanceBestCount.text = distanceBest.ToString();
        }

        if (combo > comboBest)
        {
            comboBestCount.text = combo.ToString();
        }
        else
        {
            comboBestCount.text = comboBest.ToString();
        }

        // Reads _currentCoin, so SetCoin has to run before this for the gained value to be
        // current.
        gainedCoinText.text = string.Format("{0}", _currentCoin);
    }
	
    public void OnClickLeaderBoard()
    {
    }

    /// <summary>
    /// Disabling the raycaster stops this screen from taking clicks, and sorting order 0 lets the
    /// shop draw on top.
    /// </summary>
    public void OnClickShop()
    {
        _shopUICanvas.enabled = true;
        GraphicRaycaster.enabled = false;
        ScoringView.animator.SetTrigger("HideGain");
        _canvas.sortingOrder = 0;
        _endAnimator.SetTrigger("Shop");

        MenuShop.Instance.ShowMenu();
        // Clearing the listeners first leaves BackToStats as the only handler, so repeated visits
        // do not stack returns.
        MenuShop.Instance.LaunchBackToMainMenuEvent.RemoveAllListeners();
        MenuShop.Instance.LaunchBackToMainMenuEvent.AddListener(BackToStats);
    }

    /// <summary>
    /// Reverses OnClickShop: restores the high sorting order and click handling.
    /// </summary>
    private void BackToStats()
    {
        _canvas.sortingOrder = 9999;
        _endAnimator.SetTrigger("Back");
        GraphicRaycaster.enabled = true;
    }

    /// <summary>
    /// Disables the buttons so a second tap cannot retrigger the retry while the interstitial and
    /// the Retry animation run.
    /// </summary>
    public void OnClickRestart()
    {
        MenuManager.ShowInterAd();
        _shopUICanvas.enabled = false;
        DisableButtons();
        _endAnimator.SetTrigger("Retry");
        _canvas.sortingOrder = 0;
        HapticPlugin.PrepareAndPlay(HapticPlugin.Type.PerfectShot);
        GamePlayVariables.Instance.reviveAdCount = 0;
    }

    /// <summary>
    /// Reached only through the listener added in Awake.
    /// </summary>
    private void OnClickQuit()
    {
        _shopUICanvas.enabled = false;
        DisableButtons();
        OnQuitButtonClicked.Invoke();
        HapticPlugin.PrepareAndPlay(HapticPlugin.Type.PerfectShot);
        GamePlayVariables.Instance.reviveAdCount = 0;
    }

    public void StartEndScreenAnimation( )
    {
        _videoWatched = false;
        _canvas.sortingOrder = 9999;

        // The static _show_flag is initialised true; when it is false, the doubler button is
        // hidden entirely.
        if (!_show_flag) {
            doublerCoinButton.gameObject.SetActive (false);
        }

        EnableButtons();

        PartyPlayedCount++;
        _endAnimator.SetTrigger("Start");
    }

    /// <summary>
    /// Both Closed and Failed fire Start, so the end screen continues whether or not the
    /// interstitial was shown to the end.
    /// </summary>
    private void OnInterstitialEvent(AdEvent result)
    {
        switch (result)
        {
            case AdEvent.Opened:
                AnalyticsManager.NewDesignEvent("Ads:Interstitial:Opened");
                break;

            case AdEvent.Closed:
                AnalyticsManager.NewDesignEvent("Ads:Interstitial:Finished");
                _endAnimator.SetTrigger("Start");
                break;

            case AdEvent.Failed:
                AnalyticsManager.NewDesignEvent("Ads:Interstitial:Skipped");
                _endAnimator.SetTrigger("Start");
                break;
        }
    }

    public void ResetEndScreenAnimator()
    {
        // Does nothing while the screen is inactive in the hierarchy.
        if (transform.gameObject.activeInHierarchy)
        {
            _endAnimator.SetTrigger("Reset");
            _canvas.sortingOrder = 0;
            DisableButtons();
        }
    }

    /// <summary>
    /// Raises OnRestartButtonClicked when the field is non-null; otherwise it falls back to the
    /// GameManager found by object name.
    /// </summary>
    public void RetryAnimationEnd()
    {
        if (OnRestartButtonClicked != null)
        {
            OnRestartButtonClicked.Invoke();
        }
        else
        {
            GameObject.Find("GameManager").GetComponent<GameManager>().Restart();
        }
    }

    /// <summary>
    /// The buttons are disabled first so nothing can be pressed while the video is pending;
    /// OnRewardedEvent or the else branch turns them back on.
    /// </summary>
    public void OnClickDoublerCoinButton()
    {
        DisableButtons();

        if (IronSourceAgent.singleton.isRewardedVideoAvailable ())
        {
            // Stores "EndScreen" in two static fields of Java classes through Android JNI, then
            // calls a static Java method, before the ad is shown through AdsManager.
            AndroidJavaClass m_class_wrapper = new AndroidJavaClass("org.roid.mio.media.RewardVideoLoader");
            m_class_wrapper.SetStatic("rewardObject", "EndScreen");
            m_class_wrapper.SetStatic("failedObject", "EndScreen");

            AndroidJavaClass pluginClass = new AndroidJavaClass("org.roid.sharp.ILBridge");
            pluginClass.CallStatic("mediaLoadVideo");

            // The reward comes from OnRewardedEvent once the video has been watched.
            AdsManager.ShowRewardedVideo(OnRewardedEvent);
        }
        else
        {
            // When no video is available, marking it watched makes EnableButtons leave the doubler
            // button off for the rest of this round.
            _videoWatched = true;
            EnableButtons();
        }
    }

    private void OnRewardedEvent(AdEvent adEvent)
    {
        switch (adEvent)
        {
            case AdEvent.Closed:
                EnableButtons();
                break;

            // Disables the buttons again until OnPopUpRewardHide; resetting PartyPlayedCount
            // restarts the count of rounds since a rewarded doubling.
            case AdEvent.Rewarded:
                _videoWatched = true;
                DisableButtons();
                PartyPlayedCount = 0;
                LaunchDoubleCoinVideoPopUpAndRewardPlayer();
                AnalyticsManager.NewDesignEvent("Ads:Rewarded:Rewarded");
                break;

            case AdEvent.Failed:
                AnalyticsManager.NewDesignEvent("Ads:Rewarded:Failed");
                EnableButtons();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the reward pop-up and asks GameManager to double the earned coins.
    /// </summary>
    private void LaunchDoubleCoinVideoPopUpAndRewardPlayer()
    {
        popUpVideoRewardAnimator.gameObject.SetActive(true);
        GameManager.singleton.DoubleEarnCoin();
    }

    /// <summary>
    /// Counts up in doubler mode, so the gained label climbs from _currentCoin to twice
    /// _currentCoin.
    /// </summary>
    public void OnPopUpRewardHide()
    {
        EnableButtons();
        popUpVideoRewardAnimator.gameObject.SetActive(false);
        StartCoroutine(CoinUpdateCoroutine(true));
    }


    private void DisableButtons()
    {
        leaderboardButton.interactable = false;
        doublerCoinButton.interactable = false;
        shopButton.interactable = false;
        retryButton.interactable = false;
        quitButton.interactable = false;
    }

    private void EnableButtons()
    {
        if (!Social.localUser.authenticated)
        {
            leaderboardButton.interactable = false;
        }
        else
        {
            if (Social.localUser.authenticated && !leaderboardButton.interactable)
            {
                leaderboardButton.interactable = false;
            }
        }
        leaderboardButton.interactable = false;

        // The doubler needs three things: coins earned this round, no video watched yet, and a
        // rewarded video reported ready. For example, _currentCoin 0 keeps it off even when a
        // video is available.
        bool videoAvailable = IronSource.Agent.isRewardedVideoAvailable();
        doublerCoinButton.interactable = (_currentCoin > 0 && !_videoWatched) && videoAvailable;
            
        shopButton.interactable = true;
        retryButton.interactable = true;
        quitButton.interactable = true;
    }

    /// <summary>
    /// _objectiveList must hold at least currentObjs.Count entries. Each finished objective adds
    /// one to the level. For example, objCount 3 with two done objectives gives 5, and a target of
    /// 5 unlocks the player.
    /// </summary>
    public void GetObjectiveInfos(List<Objective> currentObjs, int objCount, int objTargetCount)
    {
        _objectiveCount = objCount;
        ScoringView.lvlText.text = "等级 " + objCount;

        int newCount = objCount;

        for (int i = 0; i < currentObjs.Count; i++)
        {
            // Init receives a copy of the data, so the result entries do not share it with
            // currentObjs.
            _objectiveList[i].Init(currentObjs[i].data.Copy());
            // Removing before adding keeps exactly one ObjectiveCountUp subscription when this
            // runs on every round.
            _objectiveList[i].OnObjectiveStrikedEvent.RemoveListener(ObjectiveCountUp);
            _objectiveList[i].OnObjectiveStrikedEvent.AddListener(ObjectiveCountUp);
            if(_objectiveList[i].data.done)
            {
                _endAnimator.SetBool("objectiveDone", true);
                newCount++;
            }
        }

        if (objTargetCount <= newCount)
        {
            _endAnimator.SetBool("playerUnlocked", objTargetCount <= newCount);
            // CharacterToUnlockIndex must be a valid index into stoneTextures.
            VikingStone.sprite = stoneTextures[GamePlayVariables.Instance.CharacterToUnlockIndex];
        }
    }

    /// <summary>
    /// Raises the level by one per struck objective, updates the text and animation, and passes the
    /// new level to listeners.
    /// </summary>
    private void ObjectiveCountUp()
    {
        _objectiveCount += 1;
        ScoringView.lvlText.text = "等级 " + _objectiveCount;
        ScoringView.animator.SetTrigger("ObjUp");
        OnObjectiveCountUpEvent.Invoke(_objectiveCount);
    }

    public void ShowObjectiveCount()
    {
        ScoringView.animator.SetTrigger("Show");
    }

    public void ShowOneObjective(int index)
    {
        _objectiveList[index].ShowInResult();
    }

    public void HideOneObjective(int index)
    {
        _objectiveList[index].HideInResult();
    }

    /// <summary>
    /// Skips the count-up when nothing was earned.
    /// </summary>
    public void StartCoinUpdateText()
    {
        if (_currentCoin > 0)
        {
            StartCoroutine( CoinUpdateCoroutine());
        }
    }

    public void VikingUnlockedAppear()
    {
        Camera.main.GetComponentInChildren<VikingUnlockedAnimation>().ShowUnlockViking();
    }

    public void ShowNextButton()
    {
        _endAnimator.SetTrigger("NextShow");
    }

    public void HighlightRetryButton()
    {
        _listenToBackButton = true;
    }

    public void OnClickNextButton()
    {
        Camera.main.GetComponentInChildren<VikingUnlockedAnimation>().HideViking();
        _endAnimator.SetTrigger("Next");
        _endAnimator.SetTrigger("NextHide");
    }

    public void SaveInCloud()
    {
        iCloudTools.SaveInCloud();
    }

    /// <summary>
    /// Animates _totalCoin toward _totalCoin plus _currentCoin, one step per frame.
    /// </summary>
    IEnumerator CoinUpdateCoroutine(bool doubler = false)
    {
        // The normal count-up waits 0.5 s and the doubler path starts at once.
        if (!doubler)
        {
            yield return new WaitForSeconds(0.5f);
        }

        int currentRemainCoin = _currentCoin;
        // The step is replaced below whenever coins are positive. For example, 250 coins gives
        // max(250/120, 1) = 2, so 125 frames; 7 coins gives a step of 1.
        int coinStep = currentRemainCoin / 60;
        int currentGain = 0;
        int totalScore = _totalCoin + currentRemainCoin;

        if (currentRemainCoin > 0)
        {
            coinStep = Mathf.Max(currentRemainCoin / 120, 1);
        }

        if (currentRemainCoin > 1)
        {
            ScoringView.coinAnimator.SetTrigger("Update");
        }

        // For positive coins the loop stops once less than one step remains. For example, 301 with
        // a step of 2 stops with 1 left, and the snap below adds that remainder.
        while (currentRemainCoin >= coinStep && currentRemainCoin > 0 || currentRemainCoin <= coinStep && currentRemainCoin < 0)
        {
            currentRemainCoin -= coinStep;
            _totalCoin += coinStep;
            currentGain += coinStep;
            if (doubler)
            {
                gainedCoinText.text = string.Format("{0}", _currentCoin + currentGain);
            }
            ScoringView.coinText.text = _totalCoin.ToString();
            yield return 0;
        }

        if (doubler)
        {
            gainedCoinText.text = string.Format("{0}", _currentCoin * 2);
        }
        // Snapping to the precomputed total makes the final value exact, whatever the step
        // rounding left.
        ScoringView.coinText.text = totalScore.ToString();
        _totalCoin = totalScore;

        if (doubler)
        {
            yield return new WaitForSeconds(0.5f);
            if (currentRemainCoin > 1)
            {
                ScoringView.coinAnimator.SetTrigger("Idle");
            }
        }
        else
        {
            if (currentRemainCoin > 1)
            {
                ScoringView.coinAnimator.SetTrigger("Idle");
            }
        }

        yield return 0;
    }
    /// <summary>
    /// Shared by every instance and read only in StartEndScreenAnimation.
    /// </summary>
    static bool _show_flag = true;

    [SerializeField] private Animator _infoPopUpAnimator;
    [SerializeField] private Text _infoPopupText;

    /// <summary>
    /// Does the same work as the Rewarded case but shows the pop-up after 2 s. It takes a string
    /// argument and is reached by name only, not from this class's code.
    /// </summary>
    void _ViewAdSuccess(string param)
    {
        Debug.Log("MyLog: _ViewAdSuccess");

        _videoWatched = true;
        DisableButtons();
        PartyPlayedCount = 0;

        // Invoke looks the method up by name, so renaming GetCoinPopup breaks this delay silently.
        Invoke("GetCoinPopup", 2f);
    }

    /// <summary>
    /// Shows the info pop-up with a fixed message.
    /// </summary>
    void _ViewAdFail(string param)
    {
        Debug.Log("MyLog: _ViewAdFail");
        _infoPopupText.text = "暂时无法获取广告";
        _infoPopUpAnimator.gameObject.SetActive(true);
    }

    void GetCoinPopup()
    {
        LaunchDoubleCoinVideoPopUpAndRewardPlayer();
    }

}
