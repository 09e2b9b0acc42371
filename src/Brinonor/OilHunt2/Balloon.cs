using UnityEngine;
using DG.Tweening;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// The hot-air balloon that carries the player between the beach and the levels, with an oil
	/// tank shown by Fill.
	/// </summary>
	public class Balloon : MonoBehaviour
	{
		[SerializeField]
		protected Vector3 playerAttachOffset;

		[SerializeField]
		protected float depositOilTime = 1f;

		[SerializeField]
		[Range(0, 1)]
		protected float fill;

		public float Fill
		{
			get { return fill; }
			set { fill = value; }
		}

		public Vector3 PlayerAttachOffset { get { return playerAttachOffset; } }

		public Vector3 PlayerAttachPosition { get { return transform.position + playerAttachOffset; } }

		public float DepositOilTime { get { return depositOilTime; } }

		public void PlayIdle(bool landed = false)
		{
		}

		public void AttachPlayer(Transform player, bool smooth)
		{
		}

		public void PlayBurnerSound(bool launch, float duration)
		{
		}

		public void PlayMonsterRide(bool ride)
		{
		}

		public void PlayOilSuction()
		{
		}

		public void PlayAttachHose(bool attach)
		{
		}

		public void PlayOilDeposit()
		{
		}

		public void AnimateOilFill(bool doFill, float duration)
		{
			DOTween.To(() => Fill, f => Fill = f, doFill ? 1f : 0f, duration);
		}
	}
}
