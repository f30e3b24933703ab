/*
 * Attribute that gives an EEntityFluidEffectType member a description tag and a flag marking it as
 * a velocity stat; GetDescription reads it back through reflection.
 */
using System;
using System.Reflection;

public class FluidEffectDescriptionAttribute : Attribute
{
	public string DescriptionTag;
	public bool VelocityStat;
	
	public FluidEffectDescriptionAttribute(string descriptionTag, bool velocityStat = false)
	{
		DescriptionTag = descriptionTag;
		VelocityStat = velocityStat;
	}


	public static FluidEffectDescriptionAttribute GetDescription(EEntityFluidEffectType value)
	{
		// Enum members are public static fields, so the member's name finds its FieldInfo.
		FieldInfo fi = value.GetType().GetField(value.ToString());

		FluidEffectDescriptionAttribute[] attributes = (FluidEffectDescriptionAttribute[])fi.GetCustomAttributes(typeof(FluidEffectDescriptionAttribute), false);

		if (attributes != null && attributes.Length > 0)
		{
			return attributes[0];
		}
		// Without the attribute, a member named X gets the tag EntityStats/X, with VelocityStat
		// false.
		return new FluidEffectDescriptionAttribute(string.Format("EntityStats/{0}", value.ToString()));
	}
}
