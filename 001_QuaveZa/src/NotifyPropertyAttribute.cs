/*
 * An attribute for properties that carries a single AssertEnabled flag, which is true unless set
 * otherwise.
 */
namespace QuaveZa
{
	using System;

	[AttributeUsage(AttributeTargets.Property)]
	public class NotifyPropertyAttribute : Attribute
	{
		private bool assertEnabled = true;
		public bool AssertEnabled
		{
			get
			{
				return assertEnabled;
			}
			set
			{
				assertEnabled = value;
			}
		}
	}
}
