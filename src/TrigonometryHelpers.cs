/*
 * Converts a polar offset given in degrees into a vector. For example, 90° at distance 2 gives
 * about (0, 2, 0); z is always 0 because a Vector2 is converted.
 */
using UnityEngine;

public class TrigonometryHelpers {
	public TrigonometryHelpers()
    {
	}

    public static Vector3 CalculateVectorFromAngleAndDistance(float angle, float distance)
    {
        float angleInRadian = angle * Mathf.Deg2Rad; //conversion angle to radiant
        return new Vector2(Mathf.Cos(angleInRadian) * distance, Mathf.Sin(angleInRadian) * distance);
    }
}
