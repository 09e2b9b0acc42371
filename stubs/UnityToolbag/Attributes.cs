// Stand-in for the UnityToolbag library's attributes and MinMaxF (namespace UnityToolbag), not the real library: editor markers only.
using System;

namespace UnityToolbag
{
	public class ReorderableAttribute : Attribute
	{
		public ReorderableAttribute()
		{
		}

		public ReorderableAttribute(string elementHeader, bool headerZeroIndex, bool isSingleLine)
		{
		}
	}

	public class SortingLayerAttribute : Attribute
	{
	}

	public class LayerPropertyAttribute : Attribute
	{
	}

	public class MinMaxRangeAttribute : Attribute
	{
		public MinMaxRangeAttribute(float min, float max)
		{
		}
	}

	public class ScenePathAttribute : Attribute
	{
	}

	[Serializable]
	public struct MinMaxF
	{
		public float min;
		public float max;
	}
}
