using System;

namespace QuaveZa.Xml
{
	/// <summary>
	/// Names the XML element a class or member is written as.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property )]
	public class XElementAttribute : Attribute
	{
		public XElementAttribute( string name ) { this.Name = name; }
		public readonly string Name;
	}

	/// <summary>
	/// Names the XML attribute a member is written as.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field | AttributeTargets.Property )]
	public class XAttributeAttribute : Attribute
	{
		public XAttributeAttribute( string name ) { this.Name = name; }
		public readonly string Name;
	}

	/// <summary>
	/// Names the root element of a class written as a document.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Struct )]
	public class XRootAttribute : Attribute
	{
		public XRootAttribute( string name ) { this.Name = name; }
		public readonly string Name;
	}
}
