using System;
using Spine;
using Spine.Unity;

namespace SpineExtensions
{
	/// <summary>
	/// A named animation of a skeleton. FillData resolves the name against the skeleton data so
	/// that spineAnim can be read; playing goes by the name, so it works before FillData.
	/// </summary>
	[Serializable]
	public class SpineAnim
	{
		public string animationName;

		[NonSerialized]
		public Spine.Animation spineAnim;

		public void FillData(SkeletonData data)
		{
			spineAnim = data.FindAnimation(animationName);
		}

		public TrackEntry SetAnim(int trackIndex, SkeletonAnimation skeletonAnimation, bool loop)
		{
			return skeletonAnimation.AnimationState.SetAnimation(trackIndex, animationName, loop);
		}

		public TrackEntry AddAnim(int trackIndex, SkeletonAnimation skeletonAnimation, bool loop, float delay)
		{
			return skeletonAnimation.AnimationState.AddAnimation(trackIndex, animationName, loop, delay);
		}
	}
}
