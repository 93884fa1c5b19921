/*
 * Moves a background layer each frame along MovementDirection at MovementSpeed, scaled by bullet
 * time, while IsAbleToMove is set. The direction is not normalized, so its length multiplies the
 * speed.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
    [HideInInspector]
    public bool IsAbleToMove;

    [HideInInspector]
    public float MovementSpeed;

    [HideInInspector]
    public Vector3 MovementDirection;

    void Update()
    {
        if (IsAbleToMove)
        {
            transform.Translate(MovementDirection * MovementSpeed * Time.deltaTime * GamePlayVariables.Instance.CurrentBulletTimeCoef);
        }
    }
}
