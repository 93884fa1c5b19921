/*
 * Static helpers, including formatting a Vector3 as text such as "1x 2y 3z".
 */
using UnityEngine;
using System;

public static class GlobalTools
{
    public static String Vector3ToString(Vector3 vector)
    {
        return vector.x + "x " + vector.y + "y " + vector.z + "z";
    }

    public static Vector2 Rotate(this Vector2 v)
    {
        return v;
    }
}
