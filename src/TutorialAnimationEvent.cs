/*
 * Turns animation events into UnityEvents: UpgardePhase passes the new phase number on, and
 * TutorialFinished signals the end to whoever listens.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialAnimationEvent : MonoBehaviour {

    [HideInInspector]
    public IntUnityEvent UpgradePhaseEvent;

    [HideInInspector]
    public UnityEvent TutoDoneEvent;


    public void UpgardePhase(int newPhase)
    {
        UpgradePhaseEvent.Invoke(newPhase);
    }

    public void TutorialFinished()
    {
        TutoDoneEvent.Invoke();
    }
}
