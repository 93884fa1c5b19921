using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps the character on the ground under its feet: the bricks' ground colliders on groundLayer,
/// found by a ray down through each point of groundCheckList. While the vertical move runs, a
/// ground reached on the way down (even one passed through during the step) places the feet on it
/// and raises OnCharacterLanding. Otherwise the character follows the ground's height, and each
/// step without ground under it raises OnCharacterNotGroundedAnymore. Each ground stood on is
/// remembered: the character's y on it, the brick's name, the sorting layer named by its
/// ColliderSortingLayer and the sorting order of its renderer.
/// </summary>
public class CharacterStayOnGround : MonoBehaviour
{
    [HideInInspector]
    public UnityEvent OnCharacterLanding = new UnityEvent();
    [HideInInspector]
    public GameObjectUnityEvent OnCharacterNotGroundedAnymore = new GameObjectUnityEvent();

    /// <summary>
    /// Points at the feet from which the ground is searched (NoFallGround searches from them too).
    /// </summary>
    public Transform[] groundCheckList;

    [SerializeField]
    private LayerMask groundLayer;
    /// <summary>
    /// How far above or below the feet a ground still counts as under them.
    /// </summary>
    [SerializeField]
    private float groundCheckDistance = 0.2f;

    [HideInInspector]
    public string lastLandedBrickName = string.Empty;
    [HideInInspector]
    public string lastSortingLayerNameDetected = ColliderSortingLayer.layerName.Grounds.ToString();
    /// <summary>
    /// Until a ground is found, an order that puts the renderers at 100 in the character's Start.
    /// </summary>
    [HideInInspector]
    public int lastSortingOrderDetected = 1000;

    /// <summary>
    /// The character's y when it was last put on a ground.
    /// </summary>
    public float LastGroundYPos { get; private set; }

    private CharacterVerticalMove _verticalMove;
    private float _lastY;

    void Awake()
    {
        _verticalMove = GetComponent<CharacterVerticalMove>();
    }

    void OnEnable()
    {
        _lastY = transform.position.y;
    }

    void FixedUpdate()
    {
        if (_verticalMove.enabled)
        {
            if (!_verticalMove.IsMovingUp && StickToGround(Mathf.Max(_lastY - transform.position.y, 0f) + groundCheckDistance))
            {
                OnCharacterLanding.Invoke();
            }
        }
        else if (!StickToGround(groundCheckDistance))
        {
            OnCharacterNotGroundedAnymore.Invoke(gameObject);
        }
        _lastY = transform.position.y;
    }

    public void CorrectYPosition()
    {
        StickToGround(groundCheckDistance);
    }

    /// <summary>
    /// Puts the character back at the base ground's height, where the revive floor is.
    /// </summary>
    public void ResetYPosition()
    {
        transform.position = new Vector3(transform.position.x, GamePlayVariables.Instance.baseGroundYPos, transform.position.z);
        _lastY = transform.position.y;
    }

    /// <summary>
    /// The highest ground from reach above the feet down to groundCheckDistance below them, with
    /// the height from the feet to it; null when there is none.
    /// </summary>
    internal Collider2D FindGround(float reach, float below, out float height)
    {
        Collider2D ground = null;
        height = 0f;
        foreach (Transform checker in groundCheckList)
        {
            RaycastHit2D hit = Physics2D.Raycast((Vector2)checker.position + Vector2.up * reach, Vector2.down, reach + below, groundLayer);
            if (hit && (ground == null || hit.point.y - checker.position.y > height))
            {
                ground = hit.collider;
                height = hit.point.y - checker.position.y;
            }
        }
        return ground;
    }

    bool StickToGround(float reach)
    {
        float height;
        Collider2D ground = FindGround(reach, groundCheckDistance, out height);
        if (ground == null)
        {
            return false;
        }
        transform.position += Vector3.up * height;
        LastGroundYPos = transform.position.y;
        // The revive floor is no brick: the last brick's values are kept.
        PoolableObject brick = ground.GetComponentInParent<PoolableObject>();
        if (brick != null)
        {
            lastLandedBrickName = brick.name;
            lastSortingLayerNameDetected = ground.GetComponent<ColliderSortingLayer>().sortingLayer.ToString();
            Renderer groundRenderer = ground.GetComponentInParent<Renderer>();
            if (groundRenderer != null)
            {
                lastSortingOrderDetected = groundRenderer.sortingOrder;
            }
        }
        return true;
    }
}
