/*
 * Logs a label and a Vector3's components as one line.
 */
using UnityEngine;

public static class PSDebug {

    public static void print(this Vector3 vec, string text)
    {
        Debug.Log(text + " {" + vec.x + " " + vec.y + " " + vec.z + "}");
    }
}
