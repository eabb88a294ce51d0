/*
 * A marker attribute for methods that carries no data of its own.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
public class FSMButtonEventAttribute : Attribute
{ }
