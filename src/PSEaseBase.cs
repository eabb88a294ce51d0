/*
 * Shared settings for one tween on a RectTransform: ease curve, duration and start delay in
 * seconds. Init must supply the target before EaseFunc runs.
 */
using DG.Tweening;
using FullInspector;
using System.Collections;
using UnityEngine;

public abstract class PSEaseBase
{
	public Ease easeType = Ease.InOutQuad;

	public float easeDuration = 1f;

	public float delay = 0f;

	protected RectTransform parent;

	public abstract IEnumerator EaseFunc(bool easeIn);

	public virtual void Init(RectTransform parent)
	{
		this.parent = parent;
	}
}
