/*
 * Marker attribute with no members, allowed on classes and structs.
 */
using System;

namespace QuaveZa
{
	[AttributeUsage(AttributeTargets.Class| AttributeTargets.Struct)]
	public class ValueTreeFromMembersAttribute : Attribute
	{
	}
}
