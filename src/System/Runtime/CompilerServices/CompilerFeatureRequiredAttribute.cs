/*
 * Declares the attribute marking code that needs a named compiler feature; IsOptional lets
 * compilers lacking it proceed.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
	internal sealed class CompilerFeatureRequiredAttribute : Attribute
	{
		public string FeatureName { get; }

		public bool IsOptional { get; set; }

		public const string RefStructs = "RefStructs";

		public const string RequiredMembers = "RequiredMembers";
	}
}
