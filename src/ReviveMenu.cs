using UnityEngine;
using UnityEngine.UI;
using AdsManagement;

/// <summary>
/// The menu on the revive canvas after a death in a run. The player pays the current revive price
/// in coins or watches a rewarded video to go on, or cancels, which finishes the run. The scene's
/// pay, video and cancel buttons call OnClickPay, OnClickVideo and OnClickCancel.
/// </summary>
public class ReviveMenu : MonoBehaviour
{
	public enum DeathType
	{
		FallToDeath,
		HitByEnemy,
		HitBySpike
	}

	/// <summary>
	/// Revive videos allowed until the end screen's retry or quit sets reviveAdCount back to 0.
	/// </summary>
	const int MAX_REVIVE_ADS = 1;

	[SerializeField]
	Text _priceText;

	[SerializeField]
	Button _payButton;

	[SerializeField]
	Button _videoButton;

	[SerializeField]
	Button _cancelButton;

	DeathType _deathType;

	/// <summary>
	/// Shows the current price; pay is offered only when the coin total covers it.
	/// </summary>
	public void StartReviveMenu(DeathType deathType)
	{
		_deathType = deathType;
		_priceText.text = GamePlayVariables.Instance.currentRevivePrice.ToString();
		SetButtons(true);
	}

	/// <summary>
	/// The coins are taken at once; the revive follows when the HUD has counted them down.
	/// </summary>
	public void OnClickPay()
	{
		SetButtons(false);
		GameManager.singleton.OnCoinUpdatedFinishEvent.AddListener(OnPaymentCounted);
		GameManager.singleton.PayToRevive(GamePlayVariables.Instance.currentRevivePrice);
	}

	public void OnClickVideo()
	{
		SetButtons(false);
		AdsManager.ShowRewardedVideo(OnRewardedEvent);
	}

	public void OnClickCancel()
	{
		gameObject.SetActive(false);
		GameManager.singleton.OnCancelRevive();
	}

	void OnPaymentCounted()
	{
		GameManager.singleton.OnCoinUpdatedFinishEvent.RemoveListener(OnPaymentCounted);
		Revive();
	}

	void OnRewardedEvent(AdEvent adEvent)
	{
		switch (adEvent)
		{
			case AdEvent.Rewarded:
				GamePlayVariables.Instance.reviveAdCount++;
				Revive();
				break;
			case AdEvent.Failed:
			case AdEvent.Closed:
				// A video closed after its reward finds the menu already hidden.
				SetButtons(true);
				break;
		}
	}

	/// <summary>
	/// Each revive doubles the price for the next one in this run; GameManager sets it back to
	/// initRevivePrice at the next run start.
	/// </summary>
	void Revive()
	{
		GamePlayVariables.Instance.reviveCount++;
		GamePlayVariables.Instance.currentRevivePrice *= 2;
		gameObject.SetActive(false);
		GameManager.singleton.SetCurrentCoinInHud();
		GameManager.singleton.OnReviveValidated(_deathType);
	}

	void SetButtons(bool active)
	{
		_payButton.interactable = active && GameManager.singleton.TotalCoin >= GamePlayVariables.Instance.currentRevivePrice;
		_videoButton.interactable = active && GamePlayVariables.Instance.reviveAdCount < MAX_REVIVE_ADS && AdsManager.isRewardedVideoAvailable();
		_cancelButton.interactable = active;
	}
}
