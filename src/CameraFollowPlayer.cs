using UnityEngine;

/// <summary>
/// Moves the gameplay camera after its target with a lerp. Height follows the last ground the
/// target landed on, and the target itself only when it climbs higher than
/// minHeightToMoveCameraUp above that ground or falls below it.
/// </summary>
public class CameraFollowPlayer : MonoBehaviour
{
    [HideInInspector]
    public bool CameraFollowingActive;

    [HideInInspector]
    public GameObject CameraTargetToFollow;

    /// <summary>
    /// Y of the ground the target last landed on.
    /// </summary>
    [HideInInspector]
    public float lastLandedPos;

    private float _smoothValue;
    private bool _movingToTheSky;
    private Vector3 _skyPosition;

    void Start()
    {
        _smoothValue = GamePlayVariables.Instance.defaultLerpSmoothForTargetFollowing;
        ResetTargetLandedPosition();
    }

    void LateUpdate()
    {
        GamePlayVariables variables = GamePlayVariables.Instance;
        Vector3 desiredPosition;
        float smooth = _smoothValue;

        if (_movingToTheSky)
        {
            desiredPosition = _skyPosition;
            smooth = variables.defaultLerpSmoothForOtherMove;
        }
        else if (CameraFollowingActive && CameraTargetToFollow != null)
        {
            Vector3 targetPosition = CameraTargetToFollow.transform.position;
            float height = lastLandedPos;
            if (targetPosition.y > lastLandedPos + variables.minHeightToMoveCameraUp)
            {
                height = targetPosition.y - variables.minHeightToMoveCameraUp;
            }
            else if (targetPosition.y < lastLandedPos)
            {
                // Falling: the camera looks ahead, below the target.
                height = targetPosition.y - variables.downMovementForce;
            }
            desiredPosition = new Vector3(targetPosition.x, height, 0f) + variables.offsetFromCenter;
        }
        else
        {
            // Without a target the camera only eases back to the landed height where it is.
            desiredPosition = new Vector3(transform.position.x, lastLandedPos + variables.offsetFromCenter.y, transform.position.z);
        }

        transform.position = Vector3.Lerp(transform.position, desiredPosition, smooth * Time.deltaTime);
    }

    public void SetSmoothValue(float smoothValue)
    {
        _smoothValue = smoothValue;
    }

    /// <summary>
    /// Puts the landed height back to the world's base ground.
    /// </summary>
    public void ResetTargetLandedPosition()
    {
        lastLandedPos = GamePlayVariables.Instance.baseGroundYPos;
    }

    /// <summary>
    /// Stops following and rises by moveToSkyDelta, for the end screen.
    /// </summary>
    public void MoveToTheSky()
    {
        CameraFollowingActive = false;
        _movingToTheSky = true;
        _skyPosition = transform.position + (Vector3)GamePlayVariables.Instance.moveToSkyDelta;
    }
}
