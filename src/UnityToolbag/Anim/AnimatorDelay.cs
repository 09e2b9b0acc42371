using UnityEngine;

namespace UnityToolbag.Anim
{
	/// <summary>A simple animator state behavior that implements delayed transitions.</summary>
	public class AnimatorDelay : StateMachineBehaviour
	{

		/// <summary>Name of the delay animation parameter. Must be set to Float type. Defaults to 'Delay'.</summary>
		[SerializeField]
		protected string delayParameter = "Delay";

		bool doUpdate = false;
		float delayCounter = 0.0f;
		float resumeSpeed = 1.0f;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// A delay at or below zero leaves the speed unchanged and the state plays at once.
			delayCounter = animator.GetFloat(delayParameter);

			if (delayCounter > float.Epsilon)
			{
				doUpdate = true;

				// Zero speed freezes the whole animator, not just this state, until the delay runs
				// out; then its speed from before comes back.
				resumeSpeed = animator.speed;
				animator.speed = 0.0f;
			}
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (!doUpdate)
			{
				return;
			}

			// Counts down on the same clock as the animator, so a delay still ends while the game
			// is paused if the animator uses unscaled time.
			delayCounter -= (animator.updateMode == AnimatorUpdateMode.UnscaledTime) ? Time.unscaledDeltaTime : Time.deltaTime;

			if (delayCounter <= float.Epsilon)
			{
				animator.speed = resumeSpeed;

				doUpdate = false;
			}
		}
	}
}
