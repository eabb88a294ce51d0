/*
 * Turns the parent about its z axis by relativeRotation degrees, starting from the z angle
 * captured at Init.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class PSEaseRotation : PSEaseBase
{
	float originalRotation;

	public float relativeRotation;
	
	public override IEnumerator EaseFunc(bool easeIn)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		// The transform is not reset, but the tween value starts from the Init angle.
		float currentRotation = originalRotation;
		
		var tweener = DOTween.To(() => currentRotation, r =>
			{
				currentRotation = r;
				// Converted because Quaternion.EulerAngles takes radians; for example, 90 degrees
				// becomes about 1.571.
				parent.localRotation = Quaternion.EulerAngles(0, 0, r * Mathf.Deg2Rad);
			}
			, relativeRotation, easeDuration);

		// Easing in swaps the ends, so the parent turns back to its Init angle.
		if (easeIn)
			tweener.From(true);

		tweener.SetRelative()
			.SetEase(easeType);

		yield return tweener.WaitForCompletion();
	}

	public override void Init(RectTransform parent)
	{
		base.Init(parent);
		originalRotation = parent.localRotation.eulerAngles.z;
	}
}
