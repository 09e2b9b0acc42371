using System;
using UnityEngine;
using DG.Tweening;
using UniRx;
using DarkTonic.MasterAudio;
using Spine.Unity;
using SpineExtensions;

namespace Brinonor.OilHunt2
{
	/// <summary>
	/// The hot-air balloon that carries the player between the beach and the levels, with an oil
	/// tank shown by Fill. Each part of its skeleton plays on its own track.
	/// </summary>
	public class Balloon : MonoBehaviour
	{
		const int TRACK_IDLE = 0;
		const int TRACK_BURNER = 1;
		const int TRACK_RIDE = 2;
		const int TRACK_OIL = 3;

		[SerializeField] protected SkeletonAnimation spineSprite;
		[SerializeField] protected SpriteFill tank;

		[SerializeField]
		protected Vector3 playerAttachOffset;

		// Where the player hangs under the basket, local to the balloon.
		[SerializeField] protected Vector3 playerHangOffset;
		[SerializeField] protected float attachTime = 0.3f;

		[SerializeField]
		protected float depositOilTime = 1f;

		[SerializeField]
		[Range(0, 1)]
		protected float fill;

		[Header("Animations")]
		[SerializeField] protected SpineAnim idleLanded;
		[SerializeField] protected SpineAnim idleFlying;
		[SerializeField] protected SpineAnim burner;
		[SerializeField] protected SpineAnim monsterRide;
		[SerializeField] protected SpineAnim hoseAttach;
		[SerializeField] protected SpineAnim hoseDetach;
		[SerializeField] protected SpineAnim oilDeposit;
		[SerializeField] protected SpineAnim oilSuction;

		[Header("Sound")]
		[SoundGroup][SerializeField] protected string sfxBurnerLaunch;
		[SoundGroup][SerializeField] protected string sfxBurnerLand;
		[SoundGroup][SerializeField] protected string sfxRide;
		[SoundGroup][SerializeField] protected string sfxHose;
		[SoundGroup][SerializeField] protected string sfxOilDeposit;
		[SoundGroup][SerializeField] protected string sfxOilSuction;

		Tween attachAnim;
		IDisposable burnerStop;

		public float Fill
		{
			get { return fill; }
			set
			{
				fill = value;
				tank.FillAmount = value;
			}
		}

		public Vector3 PlayerAttachOffset { get { return playerAttachOffset; } }

		public Vector3 PlayerAttachPosition { get { return transform.position + playerAttachOffset; } }

		public float DepositOilTime { get { return depositOilTime; } }

		public void PlayIdle(bool landed = false)
		{
			(landed ? idleLanded : idleFlying).SetAnim(TRACK_IDLE, spineSprite, true);
		}

		/// <summary>
		/// Makes the player ride with the balloon and brings it to the hang point, over attachTime
		/// when smooth, at once otherwise.
		/// </summary>
		public void AttachPlayer(Transform player, bool smooth)
		{
			if (attachAnim != null)
			{
				attachAnim.Kill();
				attachAnim = null;
			}

			player.SetParent(transform);
			if (!smooth)
			{
				player.localPosition = playerHangOffset;
				return;
			}

			Vector3 from = player.localPosition;
			attachAnim = DOTween.To(() => 0f, t => player.localPosition = from + (playerHangOffset - from) * t, 1f, attachTime)
				.OnComplete(() => attachAnim = null);
		}

		/// <summary>
		/// The burner fires for the whole landing or take-off.
		/// </summary>
		public void PlayBurnerSound(bool launch, float duration)
		{
			string sfx = launch ? sfxBurnerLaunch : sfxBurnerLand;
			MasterAudio.PlaySound(sfx);
			burner.SetAnim(TRACK_BURNER, spineSprite, true);

			if (burnerStop != null)
			{
				burnerStop.Dispose();
			}
			burnerStop = Observable.Timer(TimeSpan.FromSeconds(duration))
				.TakeUntilDestroy(this)
				.Subscribe(_ =>
				{
					MasterAudio.StopAllOfSound(sfx);
					spineSprite.AnimationState.ClearTrack(TRACK_BURNER);
				});
		}

		public void PlayMonsterRide(bool ride)
		{
			MasterAudio.PlaySound(sfxRide);
			if (ride)
			{
				monsterRide.SetAnim(TRACK_RIDE, spineSprite, true);
			} else {
				spineSprite.AnimationState.ClearTrack(TRACK_RIDE);
			}
		}

		public void PlayOilSuction()
		{
			MasterAudio.PlaySound(sfxOilSuction);
			oilSuction.SetAnim(TRACK_OIL, spineSprite, false);
		}

		public void PlayAttachHose(bool attach)
		{
			MasterAudio.PlaySound(sfxHose);
			(attach ? hoseAttach : hoseDetach).SetAnim(TRACK_OIL, spineSprite, false);
		}

		/// <summary>
		/// Queued after the hose, which is attached first.
		/// </summary>
		public void PlayOilDeposit()
		{
			MasterAudio.PlaySound(sfxOilDeposit);
			oilDeposit.AddAnim(TRACK_OIL, spineSprite, false, 0f);
		}

		public void AnimateOilFill(bool doFill, float duration)
		{
			DOTween.To(() => Fill, f => Fill = f, doFill ? 1f : 0f, duration);
		}
	}
}
