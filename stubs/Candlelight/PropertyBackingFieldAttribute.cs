// Stand-in for Candlelight's inspector attribute: marks a serialized field as the backing field of a
// property. It only carries its arguments; there is no inspector here.
using System;

namespace Candlelight
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PropertyBackingFieldAttribute : Attribute
	{
		public PropertyBackingFieldAttribute(Type type, string propertyName)
		{
			Type = type;
			PropertyName = propertyName;
		}

		public Type Type { get; private set; }
		public string PropertyName { get; private set; }
	}
}
