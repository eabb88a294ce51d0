/*
 * Base MonoBehaviour serialised by FullInspector's FullSerializer, with a coroutine starter that
 * wraps the enumerator in an EnumeratorTask tied to this GameObject.
 */
using FullInspector;
using System.Collections;
using UnityEngine;

public class PSMonoBehaviour : BaseBehavior<FullSerializerSerializer>
{
	public Coroutine StartCoroutineStrict(IEnumerator enumerator)
	{
		EnumeratorTask enumeratorTask = new EnumeratorTask(enumerator);
		enumeratorTask.parent = gameObject;

		return StartCoroutine(enumeratorTask.CreateInnerEnumerator());
	}
}
