/*
 * Scrolls an object along with the world. Once the object passes limitPosX on the left, it is
 * moved back to respawnPosX and OnResetEvent is raised while the tutorial runs; after the tutorial
 * it is destroyed. SetManager must be called before the object can cross the limit, because that
 * check reads the manager.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialElementMoveAndQuickRespawn : MonoBehaviour
{
    private TutorialManager _tutoManager;
    private bool _canMove = true;

    public UnityEvent OnResetEvent = new UnityEvent();

    [HideInInspector]
    public float respawnPosX = 30;
    [HideInInspector]
    public float limitPosX = -16;

    public void SetManager(TutorialManager tutoScript)
    {
        _tutoManager = tutoScript;
    }

    public void EnableMove(bool active)
    {
        _canMove = active;
    }
    void Update()
    {
        if (_canMove && GamePlayVariables.Instance.WorldIsMoving)
        {
            // The object moves at 1.1 times the world speed, scaled by the bullet-time factor, so
            // it approaches slightly faster than the scenery.
            transform.Translate(GamePlayVariables.Instance.WorldMoveDirection * 1.1f * GamePlayVariables.Instance.WorldSpeed * Time.deltaTime * GamePlayVariables.Instance.CurrentBulletTimeCoef);

        }
        if (transform.position.x < limitPosX)
        {
            if (_tutoManager.InTutorial)
            {
                // Only x wraps, for example from just past -16 back to 30; y and z are kept.
                transform.position = new Vector3(respawnPosX, transform.position.y, transform.position.z);
                OnResetEvent.Invoke();
            }
            else
                Destroy(gameObject);
        }

    }
}
