/*
 * Node binding that attaches to an ancestor binding and animates its own RectTransform on enter
 * and exit. The eases in the chosen list are started together through a ParallelTask, and the
 * enter or exit coroutine yields until that task is done.
 */
using DG.Tweening;
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PSEaser : FSMNodeBindingAttach
{
	public List<PSEaseBase> easeIns = new List<PSEaseBase>();
	public List<PSEaseBase> easeOuts = new List<PSEaseBase>();

	public bool useEaseInsForOuts = false;

	/// <summary>
	/// Init captures the current position, rotation and scale, so the Awake layout becomes the rest
	/// state; the transform must be a RectTransform or the cast throws.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		foreach (var ease in easeIns)
		{
			ease.Init((RectTransform)transform);
		}

		foreach (var ease in easeOuts)
		{
			ease.Init((RectTransform)transform);
		}
	}

	public override void UpdateBinding() { }

	public override void UpdateInEditor(bool isActive) { }

	/// <summary>
	/// noAnimations is not checked, so the eases always play.
	/// </summary>
	public override IEnumerator OnEnter(bool noAnimations)
	{
		if (easeIns.Count == 0)
			yield break;

		ParallelTask pTask = new ParallelTask();
		
		foreach (var ease in easeIns)
		{
			pTask.AddEnumeratorTask(ease.EaseFunc(true));
		}
		
		yield return pTask;
	}

	public override IEnumerator OnExit(bool noAnimations)
	{
		// With useEaseInsForOuts set, the in eases run with easeIn false, which plays them in
		// reverse.
		var selectedList = useEaseInsForOuts ? easeIns : easeOuts;

		if (selectedList.Count == 0)
			yield break;

		ParallelTask pTask = new ParallelTask();

		foreach (var ease in selectedList)
		{
			pTask.AddEnumeratorTask(ease.EaseFunc(false));
		}

		yield return pTask;
	}
}
