/*
 * Marks a mapped property or field whose stored value selects a concrete type. TableMapping
 * gathers one value-to-type entry per attribute, and at most one entry may be the default.
 */
using System;

namespace TallaZa.Data.SQLite
{
	[AttributeUsage (AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public class SingleTableInheritanceAttribute : Attribute
	{
		public SingleTableInheritanceAttribute(object targetValue, Type instanceType, bool isDefault = false)
		{
			TargetValue = targetValue;
			InstanceType = instanceType;
			IsDefault = isDefault;
		}

		public object TargetValue { get; private set; }
		public Type InstanceType { get; private set; }
		public bool IsDefault { get; private set; }
	}
}
