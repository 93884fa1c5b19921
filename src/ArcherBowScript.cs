using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The archer's bow. It turns the shot area's drag into draw and release requests, which
/// ArcherBowStateController accepts or refuses, and on release fires the arrows from the
/// ProjectilePool.
/// </summary>
public class ArcherBowScript : MonoBehaviour
{
    //Events
    [HideInInspector]
    public UnityEvent OnTryDrawingBowEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnTryReleasingBowEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnArrowFiredEvent = new UnityEvent();
    [HideInInspector]
    public UnityEvent OnArrowLostEvent = new UnityEvent();

    /// <summary>
    /// The pooled projectile this character shoots.
    /// </summary>
    [SerializeField]
    private PoolableObject.Types projectileType = PoolableObject.Types.Arrow;

    /// <summary>
    /// Set by ArcherBowStateController while the bow is drawn.
    /// </summary>
    [HideInInspector]
    public bool drawing;
    [HideInInspector]
    public bool bowPlayerCanInputTouch;
    [HideInInspector]
    public bool bowPlayerCanShoot;
    [HideInInspector]
    public bool IsMultipleShotActive;

    /// <summary>
    /// A drag longer than the dead zone asks to draw, and is asked again each frame, so a drag
    /// begun while the last release is still blocking draws the bow as soon as it may. Letting go
    /// while drawn asks to release.
    /// </summary>
    void Update()
    {
        if (!bowPlayerCanInputTouch)
        {
            return;
        }
        if (InputManager.IsMoving)
        {
            // The dead zone is measured in pixels of the reference resolution.
            float dragDistance = InputManager.AxisRaw.magnitude * GamePlayVariables.Instance.RefScreenSize.y / Screen.height;
            if (!drawing && dragDistance >= GamePlayVariables.Instance.deadZoneDistance)
            {
                OnTryDrawingBowEvent.Invoke();
            }
        }
        else if (drawing)
        {
            OnTryReleasingBowEvent.Invoke();
        }
    }

    /// <summary>
    /// Fires one arrow along the aimed force, or with multiple shot a volley in a ProjectileGroup
    /// whose extra arrows leave at the power-up's delta angle on either side. Nothing is fired
    /// while shooting is not allowed.
    /// </summary>
    public void ArcherReleaseBow(Vector2 arrowVector, Vector2 startDragPoint, Vector2 currentDragPoint, Vector2 forceMultiplier,
                                 float maxBowForce, float gravityMultiplier, float offsetX, float offsetY,
                                 bool isInAir, bool isTntShot, bool isQuickShot)
    {
        if (!bowPlayerCanShoot)
        {
            return;
        }
        Vector2 force = CalculateForce(arrowVector, forceMultiplier, maxBowForce);
        Vector3 launchPosition = transform.position + new Vector3(offsetX, offsetY, 0);

        if (IsMultipleShotActive)
        {
            ProjectileGroup projectileGroup = new GameObject("ProjectileGroup").AddComponent<ProjectileGroup>();
            // A volley is lost only when all of its arrows missed.
            projectileGroup.comboResetEvent.AddListener(OnArrowLost);
            projectileGroup.arrows.Add(FireArrow(force, launchPosition, gravityMultiplier, isInAir, isTntShot, isQuickShot, projectileGroup));
            for (int i = 1; i <= GamePlayVariables.Instance.MultipleShotPowerUpNbAdditionalShots; i++)
            {
                Vector2 extraForce = RotateForce(force, MultipleShotAngle(i));
                projectileGroup.arrows.Add(FireArrow(extraForce, launchPosition, gravityMultiplier, isInAir, isTntShot, isQuickShot, projectileGroup));
            }
        }
        else
        {
            FireArrow(force, launchPosition, gravityMultiplier, isInAir, isTntShot, isQuickShot, null);
        }
        OnArrowFiredEvent.Invoke();
    }

    private ArrowWeaponController FireArrow(Vector2 force, Vector3 launchPosition, float gravityMultiplier,
                                            bool isInAir, bool isTntShot, bool isQuickShot, ProjectileGroup projectileGroup)
    {
        GameObject arrowObject = PoolManager.Instance.ProjectilePool.GetObjectForType(projectileType, false);
        arrowObject.transform.position = launchPosition;

        ArrowWeaponController arrow = arrowObject.GetComponent<ArrowWeaponController>();
        // Set before the scoring data, which copies them.
        arrow.isTntArrow = isTntShot;
        arrow.isMultiple = projectileGroup != null;
        arrow.projectileGroupScript = projectileGroup;
        arrow.Init();
        arrow.SetCurrentActionScoringData(launchPosition, isInAir, force.x < 0, isQuickShot);

        // A pooled arrow keeps its listeners, so the bow's is removed before it is added again.
        arrow.OnProjectileLostEvent.RemoveListener(OnArrowLost);
        if (projectileGroup == null)
        {
            arrow.OnProjectileLostEvent.AddListener(OnArrowLost);
        }

        ArcherArrowCustomPhysic arrowPhysic = arrowObject.GetComponentInChildren<ArcherArrowCustomPhysic>();
        arrowPhysic.AppliedHorizontalSpeed = force.x;
        arrowPhysic.AppliedVerticalForce = force.y;
        arrowPhysic.GravityMultiplier = gravityMultiplier;
        return arrow;
    }

    private void OnArrowLost()
    {
        OnArrowLostEvent.Invoke();
    }

    /// <summary>
    /// Gives every arrow still out, flying or stuck, back to the pool.
    /// </summary>
    public void DeleteAllArrow()
    {
        foreach (ArrowWeaponController arrow in FindObjectsOfType<ArrowWeaponController>())
        {
            // A pending delayed DestroyArrow would pool it a second time.
            arrow.CancelInvoke();
            PoolManager.Instance.ProjectilePool.PoolObject(arrow.gameObject);
        }
        foreach (ProjectileGroup projectileGroup in FindObjectsOfType<ProjectileGroup>())
        {
            Destroy(projectileGroup.gameObject);
        }
    }

    /// <summary>
    /// The launch speed: the aimed vector scaled by the force multiplier (and the tablet
    /// coefficient), capped at the bow's max force.
    /// </summary>
    public static Vector2 CalculateForce(Vector2 arrowVector, Vector2 forceMultiplier, float maxBowForce)
    {
        Vector2 force = Vector2.Scale(arrowVector, forceMultiplier) * GamePlayVariables.Instance.iPadRatioForceCoef;
        return Vector2.ClampMagnitude(force, maxBowForce);
    }

    /// <summary>
    /// The angle of the i-th extra arrow of a volley: +delta, -delta, +2 delta, -2 delta...
    /// </summary>
    public static float MultipleShotAngle(int extraArrowIndex)
    {
        float side = extraArrowIndex % 2 == 1 ? 1f : -1f;
        return side * ((extraArrowIndex + 1) / 2) * GamePlayVariables.Instance.MultipleShotPowerUpDeltaAngle;
    }

    public static Vector2 RotateForce(Vector2 force, float deltaAngle)
    {
        float angle = Mathf.Atan2(force.y, force.x) * Mathf.Rad2Deg + deltaAngle;
        return TrigonometryHelpers.CalculateVectorFromAngleAndDistance(angle, force.magnitude);
    }
}
