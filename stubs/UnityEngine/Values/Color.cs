// Stand-in for UnityEngine (colour and layer mask values), not the real engine.
using System;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}

	public struct LayerMask
	{
		/// <summary>
		/// Only the built-in layers have names, unlike Unity, where a project can name further
		/// layers.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int bits) { return new LayerMask { value = bits }; }

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int i = string.IsNullOrEmpty(n) ? -1 : Array.IndexOf(names, n);
				if (i >= 0)
					mask |= 1 << i;
			}
			return mask;
		}
	}
}
