using System;
using System.ComponentModel;

namespace QuaveZa
{
	/// <summary>
	/// The double twin of FloatRange: stored as begin plus length.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public struct DoubleRange
	{
		public DoubleRange(double begin, double length)
		{
			this.begin = begin;
			this.length = length;
		}

		public double Begin
		{
			get
			{
				return this.begin;
			}
		}
		double begin;

		public double Length
		{
			get
			{
				return this.length;
			}
		}
		double length;
	}
}
