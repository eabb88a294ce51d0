using DG.Tweening;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scales the parent between its Init scale and absoluteScale, which is a target value rather than
/// an offset.
/// </summary>
public class PSEaseScale : PSEaseBase
{
	Vector3 originalScale;

	public Vector3 absoluteScale;
	
	public override IEnumerator EaseFunc(bool easeIn)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		parent.localScale = originalScale;
		var tweener = parent.DOScale(absoluteScale, easeDuration);

		// Easing in starts at absoluteScale and returns to the Init scale; easing out goes the
		// other way.
		if (easeIn)
			tweener.From();

		tweener.SetEase(easeType);

		yield return tweener.WaitForCompletion();
	}
	
	public override void Init(RectTransform parent)
	{
		base.Init(parent);

		originalScale = parent.localScale;
	}
}
