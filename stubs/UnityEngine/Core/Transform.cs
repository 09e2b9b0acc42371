// Stand-in for UnityEngine (Transform, RectTransform), not the real engine: positions add up the
// parents' positions; rotation and scale are kept but do not move children.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Vector3 localScl = Vector3.one;
		internal Quaternion rot = Quaternion.identity;

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.position + localPos; }
			set { localPos = parentT == null ? value : value - parentT.position; }
		}

		public Quaternion rotation
		{
			get { return rot; }
			set { rot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get { return parentT == null ? this : parentT.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT))
				return;
			Vector3 world = position;
			GameObject oldRoot = root.gameObject;
			Link(p);
			if (p == null)
			{
				gameObject.dontDestroy = oldRoot.dontDestroy;
				gameObject.isAsset = oldRoot.isAsset;
			}
			if (worldPositionStays)
				position = world;
			EngineLoop.Sync(gameObject);
		}

		// Moves this under p (or to the root) as the last child, keeping the local values.
		internal void Link(Transform p)
		{
			if (parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if (p != null)
				p.children.Add(this);
		}

		public void SetAsFirstSibling()
		{
			if (parentT == null)
				return;
			parentT.children.Remove(this);
			parentT.children.Insert(0, this);
		}

		public void SetAsLastSibling()
		{
			if (parentT == null)
				return;
			parentT.children.Remove(this);
			parentT.children.Add(this);
		}
	}

	// Anchors and pivot are taken as centred: anchoredPosition is the local x and y; sizes are kept.
	public class RectTransform : Transform
	{
		Vector2 size;
		Vector2 min;
		Vector2 max;

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPos.x, localPos.y); }
			set { localPos = new Vector3(value.x, value.y, localPos.z); }
		}

		public Vector2 sizeDelta
		{
			get { return size; }
			set { size = value; }
		}

		public Vector2 offsetMin
		{
			get { return min; }
			set { min = value; }
		}

		public Vector2 offsetMax
		{
			get { return max; }
			set { max = value; }
		}
	}
}
