/*
 * Component-wise scaling helpers for vectors and rects, plus a hash combiner.
 */
using UnityEngine;

public static class PSExtensions
{
    public static Vector2 Scaled(this Vector2 vec, float x, float y)
    {
        return Vector2.Scale(vec, new Vector2(x, y));
    }

    public static Vector2 Scaled(this Vector2 vec, Vector2 other)
    {
        return Vector2.Scale(vec, other);
    }

    public static Vector3 Scaled(this Vector3 vec, float x, float y, float z)
    {
        return Vector3.Scale(vec, new Vector3(x, y, z));
    }

    public static Vector3 Scaled(this Vector3 vec, Vector3 other)
    {
        return Vector3.Scale(vec, other);
    }


    /// <summary>
    /// Scales position and size alike: for example, (10, 20, 30, 40) scaled by 2 gives (20, 40, 60,
    /// 80).
    /// </summary>
    public static Rect Scaled(this Rect rect, float scaleFactor)
    {
        return new Rect(rect.x * scaleFactor, rect.y * scaleFactor, rect.width * scaleFactor, rect.height * scaleFactor);
    }

    /// <summary>
    /// Computes h1 * 33 xor h2 with a shift and an add. For example, h1 = 1 and h2 = 2 give 33 ^ 2
    /// = 35.
    /// </summary>
    public static int CombineHash(this int h1, int h2)
    {
        //https://stackoverflow.com/questions/1646807/quick-and-original-string-hash-function
        return ((h1 << 5) + h1) ^ h2;
    }
}
