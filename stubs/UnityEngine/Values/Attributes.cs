// Stand-in for UnityEngine (inspector attributes), not the real engine.
using System;

namespace UnityEngine
{
	public abstract class PropertyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	public class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	public class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	/// <summary>
	/// Takes no height here, unlike Unity's SpaceAttribute, which has an optional height argument.
	/// </summary>
	public class SpaceAttribute : PropertyAttribute
	{
	}

	public class TextAreaAttribute : PropertyAttribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}
}
