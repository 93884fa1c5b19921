using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AdsManagement;

/// <summary>
/// The title menu of the scene, with its own camera. Its start button launches the run through
/// OnGameLaunchedEvent; after a retry the run launches at once. The scene's start, shop and options
/// buttons call OnClickStart, OnClickShop and OnClickOptions.
/// </summary>
public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so this object must wake before GameManager.
	/// </summary>
	public static MenuManager Instance;

	[HideInInspector]
	public UnityEvent OnGameLaunchedEvent = new UnityEvent();

	[SerializeField]
	Camera _menuCamera;

	[SerializeField]
	GameObject _titlePanel;

	[SerializeField]
	Button _startButton;

	[SerializeField]
	Button _shopButton;

	[SerializeField]
	Animator _deathFlashAnimator;

	ScoringModel _scoringModel;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Called from GameManager's Start. QuickStartOnLoad is used up here; the quick start waits one
	/// frame so every other object of the new scene has started.
	/// </summary>
	public void Init()
	{
		// The title menu is where the ads start, once per launch.
		if (!AdsManager.isInitialized) {
			AdsManager.Initialize();
		}
		if (GamePlayVariables.Instance.QuickStartOnLoad) {
			GamePlayVariables.Instance.QuickStartOnLoad = false;
			_titlePanel.SetActive(false);
			StartCoroutine(LaunchNextFrame());
		}
		else {
			_menuCamera.gameObject.SetActive(true);
			_titlePanel.SetActive(true);
		}
	}

	IEnumerator LaunchNextFrame()
	{
		yield return null;
		OnGameLaunchedEvent.Invoke();
	}

	public void OnClickStart()
	{
		_titlePanel.SetActive(false);
		OnGameLaunchedEvent.Invoke();
	}

	public void OnClickShop()
	{
		MenuShop.Instance.ShowMenu();
	}

	public void OnClickOptions()
	{
		MenuOptions.Instance.ShowMenu();
	}

	public void DesactivateMenuCamera()
	{
		_menuCamera.gameObject.SetActive(false);
	}

	public int GetTotalCoin()
	{
		return _scoringModel.TotalCoin;
	}

	/// <summary>
	/// Character buttons get keyboard navigation to the shop and start buttons when there is a
	/// choice of characters.
	/// </summary>
	public void SetCharacterSelectScript(CharacterSelect characterSelect)
	{
		if (characterSelect.characterSelectionAvaliable) {
			characterSelect.SetVikingbuttonsNaviguation(_shopButton, _startButton);
		}
	}

	/// <summary>
	/// Coins spent or won in the shop change the total kept by the scoring model.
	/// </summary>
	public void SetScoringAndObjectiveManager(ScoringModel scoringModel, ObjectivesManager objectivesManager)
	{
		_scoringModel = scoringModel;
		MenuShop.Instance.CoinUpdatedEvent.AddListener(OnShopCoinUpdated);
	}

	void OnShopCoinUpdated(int coinChange)
	{
		_scoringModel.TotalCoin += coinChange;
	}

	/// <summary>
	/// Called just before the scene reloads; the shop outlives this menu, so its listener goes.
	/// </summary>
	public void RestartMenu()
	{
		MenuShop.Instance.CoinUpdatedEvent.RemoveListener(OnShopCoinUpdated);
	}

	public void LaunchDeathFlash()
	{
		_deathFlashAnimator.SetTrigger("Flash");
	}

	/// <summary>
	/// Shows an interstitial between runs unless ads were removed. A rewarded video watched since
	/// the last end screen (PartyPlayedCount back at 0) spares the player this one.
	/// </summary>
	public static void ShowInterAd()
	{
		if (GamePlayVariables.Instance.NoAdsActive || EndScreen.Instance.PartyPlayedCount == 0) {
			return;
		}
		EndScreen.Instance.PartyPlayedCount = 0;
		AdsManager.ShowInterstitial(OnInterstitialEvent);
	}

	static void OnInterstitialEvent(AdEvent adEvent)
	{
		AnalyticsManager.NewDesignEvent("Ads:Interstitial:" + adEvent);
	}
}
