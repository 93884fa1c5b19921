using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// The pause button of a run, on the same object as its Button. The scene's pause button and the
/// pause menu's resume button both call OnClickButton. Pause and Resume only show or hide the pause
/// menu and raise OnPause and OnResume; GameManager's listeners stop and restart time. In debug mode
/// the pause also shows the debug panel, whose controls raise the debug value events.
/// </summary>
public class PauseHandler : MonoBehaviour
{
	[HideInInspector]
	public bool inPause;

	[HideInInspector]
	public UnityEvent OnPause = new UnityEvent();

	[HideInInspector]
	public UnityEvent OnResume = new UnityEvent();

	[HideInInspector]
	public IntUnityEvent OnComboChange = new IntUnityEvent();

	[HideInInspector]
	public IntUnityEvent OnDifficultyChange = new IntUnityEvent();

	[HideInInspector]
	public BoolUnityEvent OnInvincibleChange = new BoolUnityEvent();

	[SerializeField]
	PauseMenu pauseMenu;

	[SerializeField]
	MenuDebug menuDebug;

	void Start()
	{
		menuDebug.difficulty.onValueChanged.AddListener(OnDebugDifficultyChanged);
		menuDebug.invincible.onValueChanged.AddListener(OnInvincibleChange.Invoke);
		menuDebug.comboChange.onEndEdit.AddListener(OnDebugComboEdited);
	}

	/// <summary>
	/// Toggles between pause and resume.
	/// </summary>
	public void OnClickButton()
	{
		if (inPause) {
			Resume();
		}
		else {
			Pause();
		}
	}

	public void Pause()
	{
		inPause = true;
		pauseMenu.gameObject.SetActive(true);
		menuDebug.gameObject.SetActive(GamePlayVariables.Instance.debugMode);
		OnPause.Invoke();
	}

	public void Resume()
	{
		inPause = false;
		pauseMenu.gameObject.SetActive(false);
		menuDebug.gameObject.SetActive(false);
		OnResume.Invoke();
	}

	/// <summary>
	/// Turns the pause button's input on or off.
	/// </summary>
	public void SetInteract(bool interactable)
	{
		GetComponent<Button>().interactable = interactable;
	}

	/// <summary>
	/// Shows the run's current values in the debug panel.
	/// </summary>
	public void UpdateValue(int difficulty, int combo, IDictionary<string, object> stats)
	{
		menuDebug.difficulty.value = difficulty;
		menuDebug.comboChange.text = combo.ToString();
		menuDebug.invincible.isOn = GamePlayVariables.Instance.invincible;
		menuDebug.showStatsScreen(stats);
	}

	void OnDebugDifficultyChanged(float value)
	{
		OnDifficultyChange.Invoke((int)value);
	}

	void OnDebugComboEdited(string value)
	{
		int combo;
		if (int.TryParse(value, out combo)) {
			OnComboChange.Invoke(combo);
		}
	}
}
