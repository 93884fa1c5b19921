/*
 * Each frame, when GamePlayVariables has an instance with debugMode set, turns debug hotkeys into
 * cheats: freezing or resuming time, pausing the editor, or raising OnToggleWorldMoving for its
 * listeners.
 */
using UnityEngine;
using UnityEngine.Events;

/* GameManagerCheatMode.cs
 * The game manager for cheat mode.
 * */
public class GameManagerCheatMode : MonoBehaviour
{
    [Header("Select the key for each CheatFunction")]
    public KeyCode StopWorldMove;
    public KeyCode DeltaTimeToZero;
    public KeyCode PauseEditor;

    [HideInInspector]
	public UnityEvent OnToggleWorldMoving = new UnityEvent();

    void Start()
    {

    }

    //Update is called once per frame
	void Update()
    {
        // Until GamePlayVariables.Awake sets Instance, every key is ignored.
        if (GamePlayVariables.Instance && GamePlayVariables.Instance.debugMode)
        {
            if (Input.GetKeyDown(StopWorldMove))
            {
                ToggleWorldMove();
            }
            if (Input.GetKeyDown(DeltaTimeToZero))
            {
                ToggleDeltaTimeToZero();
            }
            if (Input.GetKeyDown(PauseEditor))
            {
                Debug.Break();
            }

        }
    }


    public void ToggleDeltaTimeToZero()
    {
        // A timeScale of 0 makes deltaTime read 0, so the next press resumes at 1.
        if (Time.deltaTime != 0)
        {            
                Time.timeScale = 0;            
        }
        else
        {            
                // While a game is started in debug mode, GamePlayVariables.Update also writes
                // Time.timeScale every frame.
                Time.timeScale = 1;            
        }
    }

    public void ToggleWorldMove()
    {
		OnToggleWorldMoving.Invoke();
    }
}
