/*
 * Declares marker attributes read by the MonoBehaviour converter: members to write, classes with a
 * serialization mode, and parameterless methods to call after loading.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class PSSerializeAttribute : Attribute {
}

[AttributeUsage(AttributeTargets.Class)]
public class PSSerializableAttribute : Attribute {
	public PSSerializationMode mode;
	/// <summary>
	/// OptIn is the default when no mode is given; the converter only treats Singleton specially.
	/// </summary>
	public PSSerializableAttribute(PSSerializationMode mode = PSSerializationMode.OptIn) {
		this.mode = mode;
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PSOnSerializedAttribute : Attribute {
}
