using System;

namespace TallaZa.Data
{
	/// <summary>
	/// Marks a member written by the code generator, which rewrites it on the next run.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public class GeneratedAttribute : Attribute
	{
	}
}
