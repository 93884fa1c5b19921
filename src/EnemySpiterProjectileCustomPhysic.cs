/*
 * Moves a spitter projectile left each physics step by its speed times the world speed and
 * bullet-time coefficient; for example, speed 2, world 3 and coefficient 0.5 give 3 units per
 * second.
 */
using UnityEngine;

public class EnemySpiterProjectileCustomPhysic : MonoBehaviour
{
    public float AppliedHorizontalSpeed;

    private void FixedUpdate()
    {
        transform.Translate(Vector2.left * AppliedHorizontalSpeed * GamePlayVariables.Instance.WorldSpeed * Time.fixedDeltaTime * GamePlayVariables.Instance.CurrentBulletTimeCoef);
    }

}
