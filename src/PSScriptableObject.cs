/*
 * ScriptableObject base serialised by FullInspector's FullSerializer, with nothing added.
 */
using FullInspector;
using UnityEngine;

public class PSScriptableObject : BaseScriptableObject<FullSerializerSerializer>
{
	
}
