/*
 * Moves a 2D projectile by hand instead of through the physics engine's own gravity. Each physics
 * step it shifts the Rigidbody2D by a horizontal speed and a vertical speed, then lowers the
 * vertical speed by world gravity times a multiplier. After each frame it turns the child sprite
 * to face the current direction of travel. Callers set the public values; Start caches the
 * components FixedUpdate and ApplyRotation use.
 */
using UnityEngine;

public class ArcherArrowCustomPhysic : MonoBehaviour
{
    [HideInInspector]
    public float GravityMultiplier = 1f;
    [HideInInspector]
    public float AppliedVerticalForce = 0f;
    [HideInInspector]
    public float AppliedHorizontalSpeed = 0f;
    private Vector3 ArrowLastPosition;
    private Vector3 ArrowDirectionVector;
    private float FiringAngle;
    private Vector3 ArrowOrientation;
    private Vector3 CrossProductResult;
    private Transform SpriteTransform;

    Rigidbody2D rb2D;
    // Use this for initialization
    void Start()
    {
        SpriteTransform = GetComponentInChildren<SpriteRenderer>().transform;
        rb2D = GetComponent<Rigidbody2D>();
        ArrowLastPosition = transform.position;
    }

    void FixedUpdate()
    {
        // AppliedVerticalForce is used as a speed in units per second here, not as a force.
        Vector2 velocity = new Vector2(AppliedHorizontalSpeed, AppliedVerticalForce);
        rb2D.MovePosition(rb2D.position + velocity * Time.fixedDeltaTime);
        // Gravity is applied after the move, so the first step uses the launch speed unchanged;
        // with WorldGravity 10, multiplier 1 and step 0.02, the vertical speed drops by 0.2 per
        // step.
        AppliedVerticalForce -= GamePlayVariables.Instance.WorldGravity * GravityMultiplier * Time.fixedDeltaTime;
    }

    private void LateUpdate()
    {
        ApplyRotation();
    }

    public void ApplyRotation()
    {
        // Scaling by deltaTime does not change the angle, so only the zero check depends on it; a
        // zero vector keeps the previous rotation.
        Vector2 direction = Vector2.right * AppliedHorizontalSpeed * Time.deltaTime;
        direction += Vector2.up * AppliedVerticalForce * Time.deltaTime;

        if (direction != Vector2.zero)
        {
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            SpriteTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
    }
}
