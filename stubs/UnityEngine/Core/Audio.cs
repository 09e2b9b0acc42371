// Stand-in for UnityEngine audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio), not the
// real engine: nothing is heard; a source plays for its clip's length in unscaled time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioSourceCurveType
	{
		CustomRolloff = 0,
		SpatialBlend = 1,
		ReverbZoneMix = 2,
		Spread = 3
	}

	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public class AudioClip : Object
	{
		// Stand-in only: settable, as there is no audio data to measure.
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
		float playingUntil = -1f;

		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public float reverbZoneMix { get; set; } = 1f;
		public float dopplerLevel { get; set; } = 1f;
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public int priority { get; set; } = 128;
		public int timeSamples { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying
		{
			get { return Time.realtimeSinceStartup < playingUntil; }
		}

		/// <summary>
		/// volumeScale is ignored and pitch does not change how long the clip counts as playing,
		/// unlike Unity, where volumeScale scales the one-shot's loudness and pitch changes its
		/// playback speed.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
				playingUntil = System.Math.Max(playingUntil, Time.realtimeSinceStartup + clip.length);
		}

		public void Stop()
		{
			playingUntil = -1f;
		}

		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
		{
			curves[type] = curve;
		}

		public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
		{
			curves.TryGetValue(type, out AnimationCurve curve);
			return curve;
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
	}

	public class AudioMixerGroup : Object
	{
	}
}
