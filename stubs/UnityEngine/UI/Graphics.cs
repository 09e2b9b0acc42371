// Stand-in for UnityEngine.UI (graphics, texts, layout), not the real engine: nothing is drawn, values are kept.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		// Stand-in only: the vertices of the mesh built for the last frame.
		public int vertexCount { get; private set; }

		internal void Rebuild()
		{
			var vh = new VertexHelper();
			OnPopulateMesh(vh);
			vertexCount = vh.currentVertCount;
		}

		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}

		public virtual void SetNativeSize()
		{
		}

		[Obsolete]
		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
		}

		[Obsolete]
		protected virtual void OnPopulateMesh(Mesh m)
		{
		}

		// As the engine's: a quad over the rect.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.currentVertCount = 4;
		}
	}

	public class VertexHelper
	{
		public int currentVertCount { get; internal set; }

		public void Clear()
		{
			currentVertCount = 0;
		}
	}

	public class Image : Graphic
	{
		private float fill = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return fill; }
			set { fill = Mathf.Clamp01(value); }
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
	}

	// A change of spacing lays the children out again at once, where the engine waits for the next draw.
	public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
	{
		float space;

		public float spacing
		{
			get { return space; }
			set
			{
				space = value;
				SetLayoutVertical();
			}
		}

		public virtual void SetLayoutVertical()
		{
		}
	}

	public static class LayoutRebuilder
	{
		// Only layout groups place children; other positions of UI children are not computed by the stand-in.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			foreach (HorizontalOrVerticalLayoutGroup group in layoutRoot.GetComponentsInChildren<HorizontalOrVerticalLayoutGroup>(true))
				group.SetLayoutVertical();
		}
	}
}
