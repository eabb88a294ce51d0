/*
 * Crossfades from one camera to another: the first camera renders into a new texture shown on a UI
 * image whose alpha is one minus the curve, while the second camera is switched on. Afterward the
 * texture is released and destroyed, and the first camera and the image are turned off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[AddComponentMenu ("RenraTo/UI/CameraFader")]
public class CameraFader : MonoBehaviour {

	RenderTexture tex;
	float alpha = 0f;

	public static CameraFader instance { get; private set; }

	void Awake() {
		instance = this;
	}

	public AnimationCurve curve;

	public RawImage targetImage;

	public IEnumerator FadeCameras(Camera cam1, Camera cam2, float time) {
		targetImage.gameObject.SetActive (true);
		tex = new RenderTexture(Screen.width, Screen.height, 24);
		targetImage.texture = tex;

		cam1.targetTexture = tex;

		cam2.gameObject.SetActive (true);

		// rate maps seconds to curve time; with time 0.5, rate is 2, so t reaches 1 after about
		// half a second.
		float rate = 1/time;
		float t = 0.0f;
		while (t < 1.0f) {
			alpha = 1-curve.Evaluate(t);
			targetImage.color = new Color(1,1,1,alpha);

			t += Time.deltaTime * rate;
			yield return null;
		}

		cam1.targetTexture = null;
		tex.Release ();
		Destroy (tex);

		cam1.gameObject.SetActive (false);
		targetImage.gameObject.SetActive (false);
	}
}
