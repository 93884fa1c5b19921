using UnityEngine;
using System;

public static class GlobalTools
{
    public static String Vector3ToString(Vector3 Vector)
    {
        return Vector.x + "x " + Vector.y + "y " + Vector.z + "z";
    }

    /// <summary>
    /// Returns a copy of v unchanged; nothing is rotated.
    /// </summary>
    public static Vector2 Rotate(this Vector2 v)
    {
        Vector2 tempV;
        tempV = v;
        return tempV;
    }
}
