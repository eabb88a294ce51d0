/*
 * Tags classes that MarkedConverter handles, and the members it writes and reads.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
public class MarkedAttribute : Attribute
{
}
