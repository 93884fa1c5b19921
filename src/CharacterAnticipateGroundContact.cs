using UnityEngine;

/// <summary>
/// While the character is airborne (the state machine enables it only then), tells when a ground
/// comes within anticipationDistance under the feet (OnCharacterAlmostLanding) and when none is
/// (OnCharacterFarFromLanding). Each is raised once per change.
/// </summary>
[RequireComponent(typeof(CharacterStayOnGround))]
public class CharacterAnticipateGroundContact : MonoBehaviour
{
    [HideInInspector]
    public GameObjectUnityEvent OnCharacterAlmostLanding = new GameObjectUnityEvent();
    [HideInInspector]
    public GameObjectUnityEvent OnCharacterFarFromLanding = new GameObjectUnityEvent();

    [SerializeField]
    private float anticipationDistance = 1.5f;

    private CharacterStayOnGround _stayOnGround;
    private bool _isNearGround;

    void Awake()
    {
        _stayOnGround = GetComponent<CharacterStayOnGround>();
    }

    void OnEnable()
    {
        // Enabled when leaving the ground, so the ground is still near.
        _isNearGround = true;
    }

    void FixedUpdate()
    {
        float height;
        bool isNearGround = _stayOnGround.FindGround(0f, anticipationDistance, out height) != null;
        if (isNearGround == _isNearGround)
        {
            return;
        }
        _isNearGround = isNearGround;
        if (isNearGround)
        {
            OnCharacterAlmostLanding.Invoke(gameObject);
        }
        else
        {
            OnCharacterFarFromLanding.Invoke(gameObject);
        }
    }
}
