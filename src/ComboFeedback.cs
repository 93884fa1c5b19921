using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The combo message of the HUD, a child of the ScoringViewManager. Once it has the player, it
/// follows the player on screen at scoringComboOffset, eased by scoringComboDamping.
/// </summary>
public class ComboFeedback : MonoBehaviour
{
	[SerializeField]
	Text _comboText;

	Transform _player;

	public void SetPlayerRef(Transform player)
	{
		_player = player;
	}

	/// <summary>
	/// A combo needs two consecutive shots or more; below that the message is hidden.
	/// </summary>
	public void ShowCombo(int consecutiveShots)
	{
		_comboText.gameObject.SetActive(consecutiveShots > 1);
		_comboText.text = LanguageManager.Instance.GetTextValue("ComboPrefix") + consecutiveShots;
	}

	void LateUpdate()
	{
		if (_player == null) {
			return;
		}
		Vector3 target = Camera.main.WorldToScreenPoint(_player.position + GamePlayVariables.Instance.scoringComboOffset);
		transform.position = Vector3.Lerp(transform.position, target, GamePlayVariables.Instance.scoringComboDamping * Time.deltaTime);
	}
}
