using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// The run's HUD, on the object tagged "ScoringUI": score, coins, level, the feedback of each
/// scored action, the combo message, group kills, objectives done, the last actions and the coins
/// flying to the counter. During a run coinText shows the run's coins.
/// </summary>
public class ScoringViewManager : MonoBehaviour
{
	public Animator animator;
	public Animator coinAnimator;
	public Text coinText;
	public Text gainedCoinText;
	public Text lvlText;

	/// <summary>
	/// Set while the player is in a dark zone; feedbacks then take feedbackDarkZoneColor.
	/// </summary>
	[HideInInspector]
	public bool isInDarkZone;

	[HideInInspector]
	public UnityEvent OnHeadShotEvent = new UnityEvent();

	[SerializeField]
	Text _scoreText;

	/// <summary>
	/// Texts anchored at the HUD's bottom-left corner, used in turn for each action's feedback.
	/// </summary>
	[SerializeField]
	List<Text> _actionFeedbacks;

	/// <summary>
	/// The last actions, newest first.
	/// </summary>
	[SerializeField]
	List<Text> _historyTexts;

	/// <summary>
	/// Coin icons, used in turn for each coin gain.
	/// </summary>
	[SerializeField]
	List<Transform> _coins;

	[SerializeField]
	Text _objectiveDoneText;

	[SerializeField]
	float _feedbackDuration = 1f;

	[SerializeField]
	float _coinFlightDuration = 0.5f;

	int _nextFeedback;
	int _nextCoin;
	int _displayedCoin;
	Dictionary<GameObject, float> _hideTimes = new Dictionary<GameObject, float>();

	public void UpdateCurrentScore(ScoringModel.ScoreUpdate scoreUpdate)
	{
		_scoreText.text = scoreUpdate.currentScore.ToString();
	}

	/// <summary>
	/// Shows "+points" and the action's name at pos (in HUD units from the bottom-left corner) and
	/// adds the action to the history. A head shot raises OnHeadShotEvent.
	/// </summary>
	public void DisplayActionFeedback(ScoringModel.ScoreUpdate scoreUpdate, Vector3 pos)
	{
		string label = "";
		foreach (string key in scoreUpdate.actionKeys)
		{
			label += LanguageManager.Instance.GetTextValue(key) + " ";
		}
		label += scoreUpdate.actionWeaponSuffix;

		Text feedback = _actionFeedbacks[_nextFeedback];
		_nextFeedback = (_nextFeedback + 1) % _actionFeedbacks.Count;
		feedback.text = "+" + scoreUpdate.actionScore + "\n" + label;
		if (isInDarkZone) {
			feedback.color = GamePlayVariables.Instance.feedbackDarkZoneColor;
		}
		else if (scoreUpdate.isHeadshot) {
			feedback.color = GamePlayVariables.Instance.feedbackHeadshotColor;
		}
		else {
			feedback.color = GamePlayVariables.Instance.feedbackColor;
		}
		feedback.GetComponent<RectTransform>().anchoredPosition = pos;
		ShowFor(feedback.gameObject, _feedbackDuration);

		for (int i = _historyTexts.Count - 1; i > 0; i--)
		{
			_historyTexts[i].text = _historyTexts[i - 1].text;
			_historyTexts[i].gameObject.SetActive(_historyTexts[i - 1].gameObject.activeSelf);
		}
		_historyTexts[0].text = label + " +" + scoreUpdate.actionScore;
		_historyTexts[0].gameObject.SetActive(true);

		if (scoreUpdate.isHeadshot) {
			OnHeadShotEvent.Invoke();
		}
	}

	public void DisplayComboUpdateFeedback(int consecutiveShots)
	{
		GetComponentInChildren<ComboFeedback>().ShowCombo(consecutiveShots);
	}

	/// <summary>
	/// The group kill feedback comes from the ScoringFeedbackPool and goes back there at the end of
	/// its animation (GroupKill.PoolFeedback). 0 points shows a failed group kill.
	/// </summary>
	public void DisplayGroupKill(int points)
	{
		GameObject groupKill = PoolManager.Instance.ScoringFeedbackPool.GetObjectForType(PoolableObject.Types.Feedback_GroupKill, false);
		groupKill.transform.SetParent(transform, false);
		groupKill.GetComponent<GroupKill>().SetGroupKillValue(points);
	}

	public void DisplayObjectiveDone(string label)
	{
		_objectiveDoneText.text = label;
		_objectiveDoneText.color = GamePlayVariables.Instance.objectiveColor;
		ShowFor(_objectiveDoneText.gameObject, _feedbackDuration * 2);
	}

	/// <summary>
	/// The counter takes the coins when their icon, flying from pos in the world, reaches it.
	/// </summary>
	public void SpawnCoin(int coinValue, Vector3 pos)
	{
		Transform coin = _coins[_nextCoin];
		_nextCoin = (_nextCoin + 1) % _coins.Count;
		StartCoroutine(CoinFlight(coin, Camera.main.WorldToScreenPoint(pos), coinValue));
	}

	IEnumerator CoinFlight(Transform coin, Vector3 from, int coinValue)
	{
		coin.gameObject.SetActive(true);
		float t = 0;
		while (t < _coinFlightDuration)
		{
			coin.position = Vector3.Lerp(from, coinText.transform.position, t / _coinFlightDuration);
			t += Time.deltaTime;
			yield return null;
		}
		coin.gameObject.SetActive(false);
		_displayedCoin += coinValue;
		coinText.text = _displayedCoin.ToString();
	}

	/// <summary>
	/// At a death the counter takes the coins still flying at once: the run's coins.
	/// </summary>
	public void OnGameOverSetCoinEvent()
	{
		StopAllCoroutines();
		_displayedCoin = GameManager.singleton.GetComponent<ScoringModel>().currentCoin;
		coinText.text = _displayedCoin.ToString();
	}

	public void HideAllCoin()
	{
		StopAllCoroutines();
		foreach (Transform coin in _coins)
		{
			coin.gameObject.SetActive(false);
		}
	}

	public void HideAllHistory()
	{
		foreach (Text historyText in _historyTexts)
		{
			historyText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the coin total, the money the revive menu can spend.
	/// </summary>
	public void ShowTotalCoin(int totalCoin)
	{
		coinText.text = totalCoin.ToString();
	}

	void ShowFor(GameObject shown, float duration)
	{
		shown.SetActive(true);
		_hideTimes[shown] = Time.time + duration;
	}

	void Update()
	{
		foreach (GameObject shown in new List<GameObject>(_hideTimes.Keys))
		{
			if (Time.time >= _hideTimes[shown]) {
				shown.SetActive(false);
				_hideTimes.Remove(shown);
			}
		}
	}
}
