/*
 * Builds the full objective list from inspector entries, restores each one's done flag from
 * PlayerPrefs, and fills up to three on-screen Objective slots with copies of the first unfinished
 * ones. Init runs the build, the load and the UI setup in that order, because loading indexes the
 * built list. During play, CheckObjectiveDone pushes the counters into each slot, copies done back
 * to the full list, and raises OnObjDoneInGameEvent once per slot. ShowObjectives staggers the
 * appear animations and deactivates this object after three hide events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class ObjUnityEvent : UnityEngine.Events.UnityEvent<Objective> { }
public class ObjectivesManager : MonoBehaviour
{
    [SerializeField]
    List<ObjectiveStructure> _objectiveList;

    /// <summary>
    /// CreateGameObjectiveList overwrites this with the list size, so 64 holds only until then.
    /// </summary>
    public static int objectiveCount = 64;
    [SerializeField]
    List<Objective> _currentObjectives;
    public List<Objective> CurrentObjectives { get { return _currentObjectives; } private set { _currentObjectives = value; } }

    [HideInInspector]
    public const string PLAYER_PREF_OBJ_PREFIX = "Objective";
    [System.Serializable]
    public struct ObjectiveStructure
    {
        public float target;
        public Objective.ObjectiveType type;

        public bool done;
    }

    List<Objective.ObjectiveData> _gameObjectives = new List<Objective.ObjectiveData>();


    /// <summary>
    /// Starts at 1 and gains one per finished objective, so with two done it reads 3.
    /// </summary>
    public int objectiveDoneCount = 1;
    int _objAnimationFinishedCount = 0;

    [HideInInspector]
    public ObjUnityEvent OnObjDoneInGameEvent = new ObjUnityEvent();

    [SerializeField]
    float _delay = 2;
    [SerializeField]
    float _interval = 0.5f;

    public void Init()
    {
        CreateGameObjectiveList();
        LoadCurrentObjectives();
        SetUIObjectives();
    }

    public void ResetAll()
    {
    }

    void LoadCurrentObjectives()
    {
        objectiveDoneCount = 1;
        //Manager for reset the player prefs the first time
        if (GamePlayVariables.Instance.resetObjectiveSavedAtStart)
        {
            // Every index is cleared to 0 and the flag is then dropped, so later Init calls keep
            // the saved progress.
            for (int i = 0; i < _gameObjectives.Count; i++)
            {
                PlayerPrefs.SetInt(PLAYER_PREF_OBJ_PREFIX + i, 0);
            }
            GamePlayVariables.Instance.resetObjectiveSavedAtStart = false;
        }

        for (int i = 0; i < _gameObjectives.Count; i++)
        {
            // A missing key reads as 0, so objectives that were never saved count as not done.
            _gameObjectives[i].done = PlayerPrefs.GetInt(PLAYER_PREF_OBJ_PREFIX + i) == 1;
            // In debug mode the first startObjectiveDone entries are forced done whatever was
            // saved.
            if (GamePlayVariables.Instance.debugMode && i < GamePlayVariables.Instance.startObjectiveDone)
                _gameObjectives[i].done = true;
            if (_gameObjectives[i].done)
                objectiveDoneCount++;
        }

        int count = 0;
        for (int i = 0; i < _gameObjectives.Count; i++)
        {
            if (!_gameObjectives[i].done)
            {
                // Each slot gets a copy, so its live counters stay apart from the full list, and
                // only done is copied back in CheckObjectiveDone.
                _currentObjectives[count].Init(_gameObjectives[i].Copy());
                count++;
                // The loop stops after three slots are filled; if fewer unfinished objectives
                // remain, the remaining slots get no new data.
                if (count > 2)
                    break;
            }
        }

    }

    void CreateGameObjectiveList()
    {
        for (int i = 0; i < _objectiveList.Count; i++)
        {
            // Only debug mode keeps the inspector's done flag, and otherwise every entry starts
            // undone before the PlayerPrefs load.
            if (GamePlayVariables.Instance.debugMode)
                _gameObjectives.Add(new Objective.ObjectiveData(_objectiveList[i].target, _objectiveList[i].type, i, _objectiveList[i].done));
            else
                _gameObjectives.Add(new Objective.ObjectiveData(_objectiveList[i].target, _objectiveList[i].type, i, false));
        }
        objectiveCount = _gameObjectives.Count;
    }

    void SetUIObjectives()
    {
        foreach (Objective objective in _currentObjectives)
        {
            objective.SetUIText(false);
            objective.alreadyDisplayedInUI = false;
        }
    }



    public void ShowObjectives()
    {
        for (int i = 0; i < _currentObjectives.Count; i++)
        {
            // With a delay of 2 and an interval of 0.5, the slots appear at 2, 2.5 and 3 seconds.
            StartCoroutine(ShowObjectiveCoroutine(_currentObjectives[i], _delay + (i * _interval)));
            // Clearing listeners before adding one keeps repeated calls from counting each hide
            // more than once.
            _currentObjectives[i].OnObjectiveInGameHideEvent.RemoveAllListeners();
            _currentObjectives[i].OnObjectiveInGameHideEvent.AddListener(CheckObjectivesAnimationsFinishedToHideCanvas);
        }
        _objAnimationFinishedCount = 0;
    }

    void CheckObjectivesAnimationsFinishedToHideCanvas()
    {
        _objAnimationFinishedCount++;

        // Fixed at three, matching the number of slots filled in LoadCurrentObjectives.
        if (_objAnimationFinishedCount == 3)
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator ShowObjectiveCoroutine(Objective obj, float timer)
    {
        float time = timer;
        while (time > 0)
        {
            time -= Time.deltaTime;
            // Yielding 0 waits one frame, so the delay counts down in real frame time.
            yield return 0;
        }

        obj.LaunchAppearAnimation();
    }

    public void CheckObjectiveDone(int kills, int heads, int specials, int distance, int combo, int jump, int quick, int reverse, int close, int longs, int group)
    {
        foreach (Objective obj in _currentObjectives)
        {
            if (obj.data != null)
            {
                obj.data.SetCurrentAndSetIfDone(kills, heads, specials, distance, combo, jump, quick, reverse, close, longs, group);
                // The index is the entry's position in the full list, set in
                // CreateGameObjectiveList, so the slot's done flag lands on the right entry.
                _gameObjectives[obj.data.index].done = obj.data.done;
                // alreadyDisplayedInUI limits the event to once per slot until SetUIObjectives
                // clears it. A completion before the game starts is not announced then and can
                // still be announced on a later call.
                if (obj.data.done && GamePlayVariables.Instance.IsGameStarted && !obj.alreadyDisplayedInUI)
                {
                    obj.alreadyDisplayedInUI = true;
                    OnObjDoneInGameEvent.Invoke(obj);
                }
            }
        }
    }
}
