using System;

/// <summary>
/// Marks the members offered to the binding editor.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class BindableAttribute : Attribute
{ }
