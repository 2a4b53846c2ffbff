using System;

namespace QuateVia
{
	/// <summary>
	/// Declares the value type of a module or adaptation parameter (an enum member).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class TemplateAttribute : Attribute
	{
		public Type valueType { get; private set; }

		public TemplateAttribute(Type valueType)
		{
			this.valueType = valueType;
		}
	}
}
