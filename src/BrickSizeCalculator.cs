/*
 * Gives a brick's left and right ends from the first and last points of its EdgeCollider2D.
 */
using UnityEngine;

public class BrickSizeCalculator : MonoBehaviour
{

    /// <summary>
    /// Returns [left, right] in the collider's local space and swaps the two when the edge runs
    /// right to left; for example, points (3,0)…(-2,1) give [(-2,1),(3,0)].
    /// </summary>
    public Vector2[] CalculateBrickExtremities()
    {
        Vector2[] desiredPoints = new Vector2[2];
        EdgeCollider2D collider = GetComponent<EdgeCollider2D>();
        Vector2 leftPoint = collider.points[0];
        Vector2 rightPoint = collider.points[collider.pointCount - 1];
        if (leftPoint.x > rightPoint.x)
        {
            Vector2 temp = rightPoint;
            rightPoint = leftPoint;
            leftPoint = temp;
        }
        desiredPoints[0] = leftPoint;
        desiredPoints[1] = rightPoint;
        return desiredPoints;
    }

}
