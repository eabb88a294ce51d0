/*
 * Fades the parent's CanvasGroup alpha between 1 and 0 with DOTween, adding a CanvasGroup when
 * none exists.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class PSEaseAlpha : PSEaseBase
{
	CanvasGroup group;

	public override IEnumerator EaseFunc(bool easeIn)
	{
		if (delay > 0f)
			yield return new WaitForSeconds(delay);

		// Starts at 1 whatever the group's current alpha is.
		float currentAlpha = 1f;

		var tweener = DOTween.To(() => currentAlpha, r =>
		{
			currentAlpha = r;
			group.alpha = r;
		}
			, 0, easeDuration);

		// From swaps the ends, so easing in goes from 0 to 1 and easing out from 1 to 0.
		if (easeIn)
			tweener.From();

		tweener.SetEase(easeType);

		yield return tweener.WaitForCompletion();
	}

	public override void Init(RectTransform parent)
	{
		base.Init(parent);
		
		group = parent.GetComponent<CanvasGroup>();
		if (group == null)
			group = parent.gameObject.AddComponent<CanvasGroup>();
	}
}
