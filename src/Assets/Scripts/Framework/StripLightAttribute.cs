/*
 * Marker attribute for classes only that carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class StripLightAttribute : Attribute
{
}
