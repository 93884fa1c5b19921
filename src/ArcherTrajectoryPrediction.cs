using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While the bow is drawn (this component enabled), follows the shot area's drag into the aimed
/// vector and places the prediction points along the path the arrow would fly: one trajectory per
/// arrow of the volley, with more points under the guide power-up.
/// </summary>
public class ArcherTrajectoryPrediction : MonoBehaviour
{
    [SerializeField]
    private GameObject predictionPointPrefab;

    /// <summary>
    /// The HUD's trajectory container: the points are made at Awake in a group of this archer's
    /// under it, where HudColorManager finds them at its Start. Without it, they are made when
    /// needed under this object.
    /// </summary>
    [SerializeField]
    private Transform predictionPointsContainer;

    private Transform pointsParent;

    /// <summary>
    /// Flight time between two points, scaled by GamePlayVariables' predictionPointsGapFactor.
    /// </summary>
    [SerializeField]
    private float predictionPointsTimeGap = 0.05f;

    /// <summary>
    /// Screen positions, in pixels, of the drag's start and of the pointer now.
    /// </summary>
    [HideInInspector]
    public Vector2 startDragPoint;
    [HideInInspector]
    public Vector2 currentDragPoint;

    /// <summary>
    /// The direction and strength of the aim: the drag reversed (or not, with the shoot direction
    /// inverted), as a fraction of the screen height.
    /// </summary>
    [HideInInspector]
    public Vector2 arrowVector;

    [HideInInspector]
    public bool IsMultipleShotActive;
    [HideInInspector]
    public bool IsGuidedShotActive;

    private List<GameObject> predictionPoints = new List<GameObject>();

    void Awake()
    {
        pointsParent = transform;
        if (predictionPointsContainer != null)
        {
            GamePlayVariables variables = GamePlayVariables.Instance;
            pointsParent = new GameObject(name).transform;
            pointsParent.SetParent(predictionPointsContainer, false);
            ShowPoints(Mathf.Max(variables.predictionPointsNumber, variables.GuidedShotPowerUpNbPredicitonPoints) * (1 + variables.MultipleShotPowerUpNbAdditionalShots));
            ShowPoints(0);
        }
    }

    void Update()
    {
        FollowDrag();
    }

    void OnDisable()
    {
        ShowPoints(0);
    }

    public void SetTrajectoryStartDragPoint()
    {
        startDragPoint = InputManager.StartPosRaw;
        FollowDrag();
    }

    private void FollowDrag()
    {
        currentDragPoint = startDragPoint + InputManager.AxisRaw;
        Vector2 drag = (currentDragPoint - startDragPoint) / Screen.height;
        arrowVector = InputManager.InvertShootDirection ? drag : -drag;
    }

    /// <summary>
    /// Places the points where the arrows fired now would be after each time gap, under the
    /// same gravity as ArcherArrowCustomPhysic.
    /// </summary>
    public void DrawPredictionTrajectories(Vector2 forceMultiplier, float maxBowForce, float gravityMultiplier, float offsetX, float offsetY)
    {
        int pointsNumber = IsGuidedShotActive ? GamePlayVariables.Instance.GuidedShotPowerUpNbPredicitonPoints : GamePlayVariables.Instance.predictionPointsNumber;
        int trajectoriesNumber = IsMultipleShotActive ? 1 + GamePlayVariables.Instance.MultipleShotPowerUpNbAdditionalShots : 1;
        Vector2 force = ArcherBowScript.CalculateForce(arrowVector, forceMultiplier, maxBowForce);
        Vector3 launchPosition = transform.position + new Vector3(offsetX, offsetY, 0);
        float gravity = GamePlayVariables.Instance.WorldGravity * gravityMultiplier;

        ShowPoints(pointsNumber * trajectoriesNumber);
        for (int trajectory = 0; trajectory < trajectoriesNumber; trajectory++)
        {
            Vector2 trajectoryForce = trajectory == 0 ? force : ArcherBowScript.RotateForce(force, ArcherBowScript.MultipleShotAngle(trajectory));
            for (int i = 0; i < pointsNumber; i++)
            {
                float time = (i + 1) * predictionPointsTimeGap * GamePlayVariables.Instance.predictionPointsGapFactor;
                predictionPoints[trajectory * pointsNumber + i].transform.position = launchPosition +
                    new Vector3(trajectoryForce.x * time, trajectoryForce.y * time - 0.5f * gravity * time * time, 0);
            }
        }
    }

    /// <summary>
    /// Shows the first count points, creating the missing ones, and hides the others.
    /// </summary>
    private void ShowPoints(int count)
    {
        while (predictionPoints.Count < count)
        {
            predictionPoints.Add(Instantiate(predictionPointPrefab, pointsParent));
        }
        for (int i = 0; i < predictionPoints.Count; i++)
        {
            predictionPoints[i].SetActive(i < count);
        }
    }
}
