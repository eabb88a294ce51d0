/*
 * Moves the parent by relativePosition, measured from the local position captured at Init.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class PSEasePosition : PSEaseBase
{
	Vector2 originalPosition;

	public Vector2 relativePosition;
	
	public override IEnumerator EaseFunc(bool easeIn)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		// Resetting first makes each run start from the Init position, whatever the last run left.
		parent.localPosition = originalPosition;
		var tweener = parent.DOLocalMove(relativePosition, easeDuration);

		if (easeIn)
			tweener.From(true);

		tweener.SetRelative()
			.SetEase(easeType);

		yield return tweener.WaitForCompletion();
	}
	
	public override void Init(RectTransform parent)
	{
		base.Init(parent);

		originalPosition = parent.localPosition;
	}
}
