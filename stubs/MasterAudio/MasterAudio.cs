// Stand-in for the Master Audio library (DarkTonic.MasterAudio), not the real library: no sound is played.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		public static readonly List<string> Played = new List<string>();

		static MasterAudio()
		{
			EngineLoop.OnReset += () => Played.Clear();
		}

		/// <summary>
		/// Only appends the name to Played, which an engine reset clears; the real MasterAudio
		/// plays the named sound group.
		/// </summary>
		public static void PlaySound(string sType)
		{
			Played.Add(sType);
		}

		public static void StopAllOfSound(string sType)
		{
		}
	}

	public class SoundGroupAttribute : Attribute
	{
	}

	public class DynamicSoundGroupCreator : MonoBehaviour
	{
		public void CreateItems()
		{
		}
	}

	public class PlaylistController : MonoBehaviour
	{
		public bool startPlaylistOnAwake;
		public string CurrentPlaylist;
		public int SongIndex;
		int readyFrame;

		public float PlaylistVolume { get; set; } = 1f;

		public bool ControllerIsReady
		{
			get { return enabled && gameObject.activeInHierarchy && Time.frameCount >= readyFrame; }
		}

		void OnEnable()
		{
			readyFrame = Time.frameCount + 1;
		}

		public void StartPlaylist(string playlistName)
		{
			CurrentPlaylist = playlistName;
			SongIndex = 0;
		}

		public void RestartPlaylist()
		{
			SongIndex = 0;
		}

		public void PlayNextSong()
		{
			SongIndex++;
		}

		public void FadeToVolume(float targetVolume, float fadeTime)
		{
			PlaylistVolume = targetVolume;
		}
	}
}
