/*
 * Runs the in-game shop. Awake builds a card for each qualifying article in the serialized list,
 * and ShowMenu refreshes the coin totals and card states, then plays the show animation. TryBuy
 * routes each click: real-money items go straight to PurchaseManager, coin items open a
 * confirmation popup that leads to ConfirmBuy, and the rewarded video tries two ad sources in
 * turn. Coin changes share _currentTotalCoin and _currentTotalCoinInHud, and the updateCoin
 * coroutine counts the HUD text toward the new total. Rewards wait in _currencyChange until
 * OnClickOk applies them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using SmartLocalization;
using AdsManagement;
using Adtrial;

/// <summary>
/// Cette classe gère le menu shop
/// </summary>
public class MenuShop : MonoBehaviour
{
    /// <summary>
    /// Inspector-edited description of one shop entry; Awake turns each qualifying entry into a
    /// card.
    /// </summary>
    [Serializable]
    public struct ShopArticle
    {
        public MenuShop.ShopArticleType type;
        public Sprite iconSprite;
        public string titleKey;
        public string descriptionKey;
        public bool available;
    }

    /// <summary>
    /// Only types listed in _authorizedTypes get a card, though ConfirmBuy still prices
    /// GuideUprade, Hook and Boots.
    /// </summary>
    public enum ShopArticleType
    {
        TntUpgrade,
        TripleUpgrade,
        GuideUprade,
        Hook,
        Boots,
        RewardedVideo,
        CoinDoubler,
        AdsRemover,
        BronzePack,
        SilverPack,
        GoldPack
    }

    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static MenuShop Instance;
    [HideInInspector]
    public UnityEvent LaunchBackToMainMenuEvent = new UnityEvent ();
    /// <summary>
    /// Receives the signed coin delta of each change: negative from ConfirmBuy, positive for video
    /// rewards and packs.
    /// </summary>
    [HideInInspector]
    public IntUnityEvent CoinUpdatedEvent = new IntUnityEvent ();

    #region Article fields
    [SerializeField]
    GameObject _cardShopPrefab;
    [SerializeField]
    Transform _cardShopContainer;
    Animator _shopAnimator;
    Canvas _canvas;
    public Button backButton;
    /// <summary>
    /// Coins earned but not yet counted into the HUD. Reward handlers set it, OnClickOk applies and
    /// clears it, and OnPubError zeroes it.
    /// </summary>
    int _currencyChange = 0;
    /// <summary>
    /// Order matters: SortArticlesOrder uses a type's position in this list as the index into
    /// _shopCards.
    /// </summary>
    List<MenuShop.ShopArticleType> _authorizedTypes = new List<MenuShop.ShopArticleType>();
    #endregion

    #region shop menu fields
    [SerializeField]
    List<ShopArticle> _articles;
    List<ShopCard> _shopCards;
    ScoringViewManager _scoringView;
    /// <summary>
    /// Found by tag on first use and cached, so an object tagged ScoringUI must exist by then.
    /// </summary>
    ScoringViewManager ScoringView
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
    [SerializeField]
    Animator _confirmPopUpAnimator;
    [SerializeField]
    Animator _infoPopUpAnimator;
    [SerializeField]
    Text _infoPopupText;
    public Image popUpIcon;
    /// <summary>
    /// Remembered by TryBuy so that ConfirmBuy, reached later from the popup, knows what is being
    /// bought.
    /// </summary>
    ShopArticleType _currentArticleType;
    /// <summary>
    /// Real balance used for affordability checks; _currentTotalCoinInHud is the value the HUD text
    /// has counted to so far.
    /// </summary>
    int _currentTotalCoin;
    int _currentTotalCoinInHud;
    #endregion
    [SerializeField]
    Button _yesButton;
    [SerializeField]
    Button _okButton;
    /// <summary>
    /// When false, OnCurencyPackBought records the coins but shows no info popup.
    /// </summary>
    public static bool first_flag = false;
    /// <summary>
    /// When false, Awake leaves out the FreeCoins article.
    /// </summary>
    private static bool _show_flag = true;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        _shopAnimator = GetComponent<Animator>();
        _shopCards = new List<ShopCard>();
        _canvas = GetComponent<Canvas>();

        _authorizedTypes.Add(MenuShop.ShopArticleType.AdsRemover);
        _authorizedTypes.Add(MenuShop.ShopArticleType.CoinDoubler);
        _authorizedTypes.Add(MenuShop.ShopArticleType.RewardedVideo);
        _authorizedTypes.Add(MenuShop.ShopArticleType.TntUpgrade);
        _authorizedTypes.Add(MenuShop.ShopArticleType.TripleUpgrade);

        _authorizedTypes.Add(MenuShop.ShopArticleType.BronzePack);
        _authorizedTypes.Add(MenuShop.ShopArticleType.SilverPack);
        _authorizedTypes.Add(MenuShop.ShopArticleType.GoldPack);

        // AdsRemover entries get no card here, only a log line. Other entries need their type in
        // _authorizedTypes, and cards appear in the order of _articles.
        foreach (ShopArticle article in _articles)
        {
            if (article.titleKey.Equals("AdsRemover"))
            {
                AndroidJavaClass androidLog = new AndroidJavaClass("android.util.Log");
                androidLog.CallStatic<int>("d", "UnityPatch", "MyLog_child: skip ads" + article.titleKey);

            }
            else if (article.titleKey.Equals("FreeCoins")
            && !_show_flag)
            {
                AndroidJavaClass androidLog = new AndroidJavaClass("android.util.Log");
                androidLog.CallStatic<int>("d", "UnityPatch", "MyLog_child: skip FreeCoins" + article.titleKey);

            }
            else if (_authorizedTypes.IndexOf(article.type) != -1)
            {
                GameObject newCardShop = Instantiate(_cardShopPrefab);
                newCardShop.transform.SetParent(_cardShopContainer);
                // SetParent keeps world scale by default, which alters localScale under a scaled
                // container; forcing one keeps cards at prefab size.
                newCardShop.transform.localScale = Vector3.one;
                newCardShop.GetComponent<ShopCard>().SetValue(article.type, article.titleKey, article.descriptionKey, article.iconSprite, article.available);
                _shopCards.Add(newCardShop.GetComponent<ShopCard>());
            }
        }

        // Reset the back button navigation to left, right and down to the first shop card
        UnityEngine.UI.Navigation backButtonNav = backButton.navigation;
        // Needs at least one card, or indexing _shopCards[0] throws.
        backButtonNav.selectOnRight = _shopCards[0].button;
        backButtonNav.selectOnLeft = _shopCards[0].button;
        backButtonNav.selectOnDown = _shopCards[0].button;
        backButton.navigation = backButtonNav;

        // Starts hidden; ShowMenu reactivates it.
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Real-money items are handed to PurchaseManager before any coin check, so the price argument
    /// is ignored for them.
    /// </summary>
    public void TryBuy(ShopArticleType type, int price, Sprite icon)
    {
        _currentArticleType = type;

        if (type == ShopArticleType.CoinDoubler)
        {
            PurchaseManager.Instance.BuyNonConsumable(PurchaseManager.CoinMultiplier);
            return;
        }
        if (type == ShopArticleType.AdsRemover)
        {
            PurchaseManager.Instance.BuyNonConsumable(PurchaseManager.RemoveAds);
            return;
        }
        if (type == ShopArticleType.BronzePack)
        {
            PurchaseManager.Instance.BuyNonConsumable(PurchaseManager.BronzePack);
            return;
        }
        if (type == ShopArticleType.SilverPack)
        {
            PurchaseManager.Instance.BuyNonConsumable(PurchaseManager.SilverPack);
            return;
        }
        if (type == ShopArticleType.GoldPack)
        {
            PurchaseManager.Instance.BuyNonConsumable(PurchaseManager.GoldPack);
            return;
        }

        // Example: price 300 with 250 coins only plays the NotEnough animation. This check also
        // covers the rewarded video, so its card price must not exceed the balance.
        if (price > _currentTotalCoin)
        {
            ScoringView.coinAnimator.SetTrigger("NotEnough");
            return;
        }
        if (type == ShopArticleType.RewardedVideo)
        {
            // Ad sources are tried in order: AdTrial first, then AdsManager, then the failure
            // path.
            if (AdTrial.Instance.Available && AdTrial.Instance.CheckAd())
            {
                AnalyticsManager.NewDesignEvent("Ads:Rewarded:Show:AdTrial");
                ShowRewardedAdTrial();
            }
            else if (AdsManager.isRewardedVideoAvailable())
            {
                AnalyticsManager.NewDesignEvent("Ads:Rewarded:Show:IronSrcAds");
                UnityEngine.Debug.unityLogger.logEnabled = true;
                // Asks the Android side to load a video, then shows the rewarded video with
                // OnRewardedEvent as the result callback.
                AndroidJavaClass javaClass = new AndroidJavaClass("org.roid.sharp.ILBridge");
                javaClass.CallStatic("mediaLoadVideo");
                Debug.Log("MyLog: TryBuy RewardedVideo");
                AdsManager.ShowRewardedVideo(OnRewardedEvent);
            }
            else
            {
                AnalyticsManager.NewDesignEvent("Ads:Rewarded:NoAdAvailable");
                OnPubError();
                AndroidJavaClass androidLog = new AndroidJavaClass("android.util.Log");
                androidLog.CallStatic<int>("d", "UnityPatch", "MyLog: TryBuy else -> fail");
                OnRewardedEvent(AdEvent.Failed);
            }
        }
        else
        {
            // Coin-priced items are not charged yet; charging happens in ConfirmBuy after the
            // popup is confirmed.
            popUpIcon.sprite = icon;
            _confirmPopUpAnimator.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opened and Closed only log. Reward and failure both refresh the cards afterwards so their
    /// states match the new totals.
    /// </summary>
    void OnRewardedEvent(AdEvent adEvent)
    {
        switch (adEvent)
        {
            case AdEvent.Opened:
                // Raised when an Ad was opened
                Debug.Log("Rewarded video Opened");
                break;
            case AdEvent.Closed:
                // Raised when an Ad was closed
                Debug.Log("Rewarded video Closed");
                break;
            case AdEvent.Rewarded:
                // Raised when the user was rewarded for the Ad.
                OnPubFullyWatched();
                UpdateArticles();
                AnalyticsManager.NewDesignEvent("Ads:Rewarded:Rewarded");
                break;
            case AdEvent.Failed:
                // Raised when the Ad had an error during loading / playing.
                OnPubError();
                UpdateArticles();
                AnalyticsManager.NewDesignEvent("Ads:Rewarded:Failed");
                break;
        }
    }
    void ShowRewardedAdTrial()
    {
    }
    /// <summary>
    /// Both AdTrial failure outcomes show the failure popup and discard any pending reward.
    /// </summary>
    void OnAdTrialResultNoAd()
    {
        OnPubError();
        removeAdTrialListener();
        AnalyticsManager.NewDesignEvent("Ads:Rewarded:Failed");
    }
    void OnAdTrialResultAdNoReward()
    {
        OnPubError();
        removeAdTrialListener();
        AnalyticsManager.NewDesignEvent("Ads:Rewarded:Skipped");
    }
    void OnAdTrialResultAdRewarded()
    {
    }
    void removeAdTrialListener()
    {
    }
    /// <summary>
    /// Stopping a running count loses no coins, because updateCoin adds its delta to
    /// _currentTotalCoin before animating; the new run resumes from wherever the HUD value stopped.
    /// </summary>
    public void ConfirmBuy()
    {
        StopAllCoroutines();

        int price = 0;
        bool isConsumable = true;

        switch (_currentArticleType)
        {
            // The price is read at the current level before the level is raised: with TntLvl 0 the
            // charge is tntUpgradePrices[0] and the level becomes 1. The level must stay below the
            // array length or the lookup throws.
            case ShopArticleType.TntUpgrade:
                price = GamePlayVariables.Instance.tntUpgradePrices[GamePlayVariables.Instance.TntLvl];
                GamePlayVariables.Instance.TntLvl++;
                break;
            case ShopArticleType.TripleUpgrade:
                price = GamePlayVariables.Instance.tripleUpgradePrices[GamePlayVariables.Instance.MultipleLvl];
                GamePlayVariables.Instance.MultipleLvl++;
                break;
            case ShopArticleType.GuideUprade:
                price = GamePlayVariables.Instance.guideUpgradePrices[GamePlayVariables.Instance.GuideLvl];
                GamePlayVariables.Instance.GuideLvl++;
                break;
            // Hook and Boots have a fixed price and add one to a stock count.
            case ShopArticleType.Hook:
                price = GamePlayVariables.Instance.hookPrice;
                GamePlayVariables.Instance.HookCount++;
                break;
            case ShopArticleType.Boots:
                price = GamePlayVariables.Instance.bootsPrice;
                GamePlayVariables.Instance.BootsCount++;
                break;
            // Other types change no coins here; the popup is still hidden and the cards are
            // refreshed.
            default:
                isConsumable = false;
                break;
        }

        if (isConsumable)
        {
            // The HUD animation and the listeners get the negative price, while the analytics sink
            // records it as a positive amount.
            StartCoroutine(updateCoin(-price));
            CoinUpdatedEvent.Invoke(-price);
            AnalyticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", price, "ShopItem", _currentArticleType.ToString());
        }
        _confirmPopUpAnimator.SetTrigger("Hide");
        UpdateArticles();

    }
    /// <summary>
    /// A pending reward is counted into the HUD only when the info popup is dismissed; a zero value
    /// just hides the popup.
    /// </summary>
    public void OnClickOk()
    {
        if (_currencyChange > 0)
        {
            StopAllCoroutines();
            StartCoroutine(updateCoin(_currencyChange));
            _currencyChange = 0;
        }
        _infoPopUpAnimator.SetTrigger("Hide");
    }
    void OnPubFullyWatched()
    {
        // Listeners hear of the reward at once, but the HUD waits for OnClickOk.
        _currencyChange = GamePlayVariables.Instance.rewardedVideoEarnCoin;
        AnalyticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", GamePlayVariables.Instance.rewardedVideoEarnCoin, "Reward", "videoReward");
        CoinUpdatedEvent.Invoke(GamePlayVariables.Instance.rewardedVideoEarnCoin);
        _infoPopupText.text = LanguageManager.Instance.GetTextValue("VideoSuccess");
        _infoPopUpAnimator.gameObject.SetActive(true);

        // Resets the played-game counter kept by EndScreen after a watched video.
        EndScreen.Instance.PartyPlayedCount = 0;
    }

    public void OnCurencyPackBought(int coins)
    {
        _currencyChange = coins;
        AnalyticsManager.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", coins, "Reward", "pack");
        CoinUpdatedEvent.Invoke(coins);
        _infoPopupText.text = LanguageManager.Instance.GetTextValue("CurrencyBuySuccess");
        // Without first_flag the popup stays hidden, so _currencyChange waits until something
        // calls OnClickOk.
        if (first_flag)
        {
            _infoPopUpAnimator.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears any pending reward so a later OK press adds nothing.
    /// </summary>
    void OnPubError()
    {
        _currencyChange = 0;
        _infoPopupText.text = LanguageManager.Instance.GetTextValue("VideoFailed");
        _infoPopUpAnimator.gameObject.SetActive(true);
    }

    /// <summary>
    /// Aligns the real and the displayed balance, so no count is pending.
    /// </summary>
    public void SetCoinValue(int totalCoin)
    {
        _currentTotalCoin = totalCoin;
        _currentTotalCoinInHud = totalCoin;
    }


    /// <summary>
    /// Example: HUD and total at 1000, delta -300. The total becomes 700, the difference is -300
    /// and the step is Min(-300/60, -1) = -5. The HUD moves by -5 per frame until the remaining
    /// difference is -5, then the text snaps to 700.
    /// </summary>
    IEnumerator updateCoin(int price)
    {
        _currentTotalCoin += price;
        int coinDifference = _currentTotalCoin - _currentTotalCoinInHud;
        int coinUpdateValue = Mathf.Min(coinDifference / 60, -1);
        if (coinDifference > 0)
        {
            // Gains count at half the speed of losses: +600 gives a step of 5 per frame. Integer
            // division makes small amounts step by one, e.g. -30/60 is 0 and becomes -1.
            coinUpdateValue = Mathf.Max(coinDifference / 120, 1);
        }
        ScoringView.coinAnimator.SetTrigger("Update");
        while ((coinDifference < coinUpdateValue && coinDifference < 0) || (coinDifference > coinUpdateValue && coinDifference > 0))
        {
            coinDifference -= coinUpdateValue;
            _currentTotalCoinInHud += coinUpdateValue;
            ScoringView.coinText.text = "" + _currentTotalCoinInHud;
            yield return null;
        }
        // The text shows the exact total, but _currentTotalCoinInHud stays one step short; the
        // next call's difference includes that remainder.
        ScoringView.coinText.text = "" + _currentTotalCoin;
        ScoringView.coinAnimator.SetTrigger("Idle");
    }

    /// <summary>
    /// Each card re-reads its own state; called after purchases, rewards and ad failures.
    /// </summary>
    public void UpdateArticles()
    {
        foreach (ShopCard card in _shopCards)
        {
            card.UpdateValue();
        }
    }

    /// <summary>
    /// Called when the player click on the back button
    /// </summary>
    public void OnClickBackButton()
    {
        _shopAnimator.SetTrigger("Hide");
        // Drops the canvas back from the 200 used while shown.
        _canvas.sortingOrder = 0;
    }

    /// <summary>
    /// Shows the shop menu
    /// </summary>
    public void ShowMenu()
    {
        gameObject.SetActive(true);
        SetCoinValue(MenuManager.Instance.GetTotalCoin());
        UpdateArticles();
        _shopAnimator.SetTrigger("Show");
        _canvas.sortingOrder = 200;
        // Runs after the cards are refreshed so bought items move to the end.
        SortArticlesOrder();
    }

    /// <summary>
    /// Used to sort the order of the shop cards.
    /// When an upgrade is bought, its card goes last.
    /// </summary>
    void SortArticlesOrder()
    {
        // Finds the card by the type's position in _authorizedTypes, which assumes _shopCards
        // lines up position for position with that list.
        if(GamePlayVariables.Instance.NoAdsActive)
        {
            int adsRemoverIndex = _authorizedTypes.IndexOf(MenuShop.ShopArticleType.AdsRemover);
            _shopCards[adsRemoverIndex].transform.SetAsLastSibling();
        }

        if (GamePlayVariables.Instance.CoinDoublerActive)
        {
            int coinDoublerIndex = _authorizedTypes.IndexOf(MenuShop.ShopArticleType.CoinDoubler);
            _shopCards[coinDoublerIndex].transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Forwards to the listeners of LaunchBackToMainMenuEvent.
    /// </summary>
    public void LaunchMenuAnimationEvent()
    {
        LaunchBackToMainMenuEvent.Invoke();
    }

    public void SelectFirstButton()
    {
    }

    public void SelectYesButton()
    {
    }

    public void DesableGameObject() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Escape closes the confirmation popup when its yes button is usable. Separately, it acts as
    /// OK when the OK button is usable, and only otherwise as the back button.
    /// </summary>
    void Update() {
        if (_yesButton.interactable
            && _yesButton.gameObject.activeInHierarchy
            && Input.GetKeyDown(KeyCode.Escape)){
            _confirmPopUpAnimator.SetTrigger("Hide");
        }
        if (_okButton.interactable
            && _okButton.gameObject.activeInHierarchy)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnClickOk();
            }
        }
        else if (backButton.interactable
            && backButton.gameObject.activeInHierarchy
            && Input.GetKeyDown(KeyCode.Escape)) {
            OnClickBackButton();
        }
    }

    /// <summary>
    /// The string argument is not read; these handlers mirror the Rewarded and Failed branches of
    /// OnRewardedEvent.
    /// </summary>
    void _ViewAdSuccess(string param)
    {
        OnPubFullyWatched();
        UpdateArticles();
        AnalyticsManager.NewDesignEvent("Ads:Rewarded:Rewarded");
        Debug.Log("MyLog: _ViewAdSuccess");
    }
    void _ViewAdFail(string param)
    {
        OnPubError();
        UpdateArticles();
        AnalyticsManager.NewDesignEvent("Ads:Rewarded:Failed");
        Debug.Log("MyLog: _ViewAdFail");
    }
    void _ViewAdSuccess()
    {
        OnPubFullyWatched();
        UpdateArticles();
        AnalyticsManager.NewDesignEvent("Ads:Rewarded:Rewarded");
        Debug.Log("MyLog: _ViewAdSuccess");
    }
}
