/*
 * Class attribute that records the base type passed to its constructor.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class StripOverrideInheritenceAttribute : Attribute
{
	public Type BaseType;

	public StripOverrideInheritenceAttribute(Type baseType)
	{
		BaseType = baseType;
	}
}
