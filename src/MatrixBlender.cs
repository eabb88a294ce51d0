using System;
using System.Collections;
using UnityEngine;

// Blends the projection matrix of its camera to another one over time: the switch between perspective and orthographic views.
public class MatrixBlender : MonoBehaviour
{
	/// <summary>
	/// Lerps each of the 16 elements on its own. Factors outside 0..1 extrapolate instead of
	/// clamping.
	/// </summary>
	public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float factor)
	{
		Matrix4x4 result = new Matrix4x4();
		for (int i = 0; i < 16; i++)
			result[i] = Mathf.LerpUnclamped(from[i], to[i], factor);
		return result;
	}

	// Blends from the current projection to the target over duration seconds, the progress mapped through ease;
	// onComplete (when given) runs once the target is set. A new blend replaces a running one.
	public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration, Func<float, float> ease, Action onComplete)
	{
		StopAllCoroutines();
		return StartCoroutine(LerpFromTo(GetComponent<Camera>().projectionMatrix, targetMatrix, duration, ease, onComplete));
	}

	IEnumerator LerpFromTo(Matrix4x4 from, Matrix4x4 to, float duration, Func<float, float> ease, Action onComplete)
	{
		Camera blendedCamera = GetComponent<Camera>();
		float time = 0f;
		// Time advances after each frame, so the first frame shows ease(0). A duration of zero or
		// less skips the loop and sets the target at once.
		while (time < duration)
		{
			blendedCamera.projectionMatrix = MatrixLerp(from, to, ease(time / duration));
			yield return null;
			time += Time.deltaTime;
		}
		// Sets the exact target even when the last eased step fell short of it.
		blendedCamera.projectionMatrix = to;
		if (onComplete != null)
			onComplete();
	}
}
