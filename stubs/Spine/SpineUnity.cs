// Stand-in for the Spine Unity runtime (namespace Spine.Unity), not the real library: components that hold a skeleton and its animation state, nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonData skeletonData;
		public Skeleton skeleton;
		public AnimationState state;

		public AnimationState AnimationState
		{
			get { return state; }
		}

		void Awake()
		{
			skeleton = null;
			state = null;
			Initialize(false);
		}

		public void Initialize(bool overrideSkin)
		{
			if (skeletonData == null)
			{
				skeletonData = new SkeletonData();
			}
			if (skeleton == null || overrideSkin)
			{
				skeleton = new Skeleton(skeletonData);
			}
			if (state == null)
			{
				state = new AnimationState(this, () => skeleton.Data);
			}
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
	}

	public class SkeletonGraphic : SkeletonRenderer
	{
	}

	public class SpineAnimationAttribute : Attribute
	{
		public SpineAnimationAttribute(string startsWith, string dataField, bool includeNone)
		{
		}
	}
}
