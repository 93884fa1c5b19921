using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// The menu shown while a run is paused: the current objectives with their progress and the run's
/// counters. Its back button calls OnClickBack.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	[HideInInspector]
	public UnityEvent OnClickBackEvent = new UnityEvent();

	[SerializeField]
	List<Objective> _objectiveList;

	/// <summary>
	/// One text per run counter, in the order of UpdateInfo's arguments: kills, heads, specials,
	/// distance, combo, jump, quick, reverse, close, long and group kills.
	/// </summary>
	[SerializeField]
	List<Text> _runCounterTexts;

	List<Objective> _currentObjectives;

	/// <summary>
	/// Keeps the run's objective slots; their data is read again on each UpdateInfo.
	/// </summary>
	public void GetObjInfo(List<Objective> currentObjs)
	{
		_currentObjectives = currentObjs;
	}

	/// <summary>
	/// The pause slots share the run slots' data, so they show its current progress; a done
	/// objective is struck.
	/// </summary>
	public void UpdateInfo(int kills, int heads, int specials, int distance, int combo, int jump, int quick, int reverse, int close, int longs, int group)
	{
		int[] counters = { kills, heads, specials, distance, combo, jump, quick, reverse, close, longs, group };
		for (int i = 0; i < _runCounterTexts.Count; i++)
		{
			_runCounterTexts[i].text = counters[i].ToString();
		}

		for (int i = 0; i < _currentObjectives.Count; i++)
		{
			_objectiveList[i].Init(_currentObjectives[i].data);
			_objectiveList[i].SetUIText(true);
			if (_objectiveList[i].data != null)
			{
				_objectiveList[i].CheckIfStrike();
			}
		}
	}

	public void SetSortingOrder(int order)
	{
		GetComponent<Canvas>().sortingOrder = order;
	}

	public void OnClickBack()
	{
		OnClickBackEvent.Invoke();
	}
}
