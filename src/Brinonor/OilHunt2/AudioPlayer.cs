/*
 * Plays a list of audio clips through a small pool of AudioSources on one GameObject, or hands
 * playback to MasterAudio when a sound group name is set. Awake turns off the source's own looping
 * and play-on-awake and builds the pool. Each pooled source's isPlaying is watched so that a
 * source that stops either plays its next clip or goes back to the queue. Play takes a source from
 * the queue and picks a clip by mode, while Stop ends every playing source, with a fade if one is
 * set. While anything plays, extra sources copy the main source's live settings each frame.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UniRx;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityToolbag;

namespace Brinonor.OilHunt2 {
    /// <summary>
    /// Pooling lets clips overlap: each Play takes its own idle source instead of cutting off the
    /// one already playing.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayer : MonoBehaviour {
        /// <summary>
        /// Random and Shuffle pick a random clip, Sequential and Loop walk the list in order, and
        /// Solo keeps a single source. Loop and Shuffle also make every play repeat until Stop.
        /// OneShot uses the default branch and keeps whatever clip index the source last had.
        /// </summary>
        public enum PlayMode {
            OneShot,
            Random,
            Sequential,
            Loop,
            Shuffle,
            Solo
        }

        [Serializable]
        public class ClipData {
            public AudioClip clip;
            public bool isLooping = false;
            [Range(0f,1f)]
            public float volume = 1f;
        }

        /// <summary>
        /// LoopCount is the number of plays left for this source: -1 repeats until Stop, and 0
        /// means it goes back to the pool when it ends. ClipIndex is the clip it played last, so
        /// random modes can avoid repeating it.
        /// </summary>
        private class SourceStatus {
            public readonly AudioSource Source;
            public int LoopCount;
            public int ClipIndex;
            public SourceStatus(AudioSource s) {
                Source = s;
                LoopCount = 0;
                ClipIndex = 0;
            }
        }

        [Serializable]
        protected struct FadeSettings {
            public bool fade;
            public float time;
            public bool useCurve;
            public AnimationCurve fadeCurve;
        }

        [SerializeField] protected bool debug;
        [SoundGroup]
        [SerializeField] protected string masterAudioSound;
        [SerializeField] protected AudioSource source;
        [SerializeField] protected PlayMode mode;
        [Reorderable]
        [SerializeField] protected ClipData[] clips;
        [SerializeField] protected FadeSettings fade;
        [SerializeField] protected int poolSize;

        /// <summary>
        /// The playing list and the pool queue together hold every SourceStatus, and a status
        /// belongs in only one of them at a time.
        /// </summary>
        private readonly List<SourceStatus> playing = new List<SourceStatus>();
        private readonly Queue<SourceStatus> pool = new Queue<SourceStatus>();
        /// <summary>
        /// Copied from the source's own loop setting in Awake; when true, GetLoops makes every play
        /// endless.
        /// </summary>
        private bool loop;
        private bool playOnAwake;
        /// <summary>
        /// Shared by all sources, so overlapping sequential plays still step through the list in
        /// order, e.g. with 3 clips: 0, 1, 2, 0.
        /// </summary>
        private int sequentialIdx;

        void Reset() {
            source = GetComponent<AudioSource>();
        }

        void Awake() {
            // When a MasterAudio group is set, no pooling is built and Play and Stop go to
            // MasterAudio only.
            if (!string.IsNullOrEmpty(masterAudioSound)) return;

            if (source == null) Reset();
            if (source == null) {
                enabled = false;
                Debug.LogWarningFormat(gameObject, "AudioPlayer does not have source - {0}", gameObject.name);
                return;
            }

            // disable source looping/play on awake as it bypasses poolign
            loop = source.loop;
            source.loop = false;
            playOnAwake = source.playOnAwake;
            source.playOnAwake = false;
            source.Stop();

            // pool sources
            PoolSources();
            if (debug) Debug.LogFormat("Pool size: {0}", pool.Count);

            if (playOnAwake) Play();
        }

        private void PoolSources() {
            // Size is poolSize but at least 1, at least 2 with fade on so a new play can start
            // while another fades out, and exactly 1 in Solo. For example poolSize 0 with fade
            // gives 2: the main source plus one added.
            int size = Mathf.Max(1, poolSize);
            if (fade.fade) size = Mathf.Max(2, size);
            if (mode == PlayMode.Solo) size = 1;
            int count = size - 1;

            PoolSourceStatus(new SourceStatus(source));

            // With no extra sources there is nothing to keep in step, so the per-frame copy is
            // never subscribed.
            if (count <= 0) return;
            var go = gameObject;

            Observable.EveryUpdate()
                .TakeUntilDestroy(go)
                .Where(l => playing.Count > 0)
                .Subscribe(l => {
                    PlayingValuesUpdate();
                });

            AudioSourceCurveType[] curveTypes = new AudioSourceCurveType[] {
                AudioSourceCurveType.CustomRolloff,
                AudioSourceCurveType.ReverbZoneMix,
                AudioSourceCurveType.SpatialBlend,
                AudioSourceCurveType.Spread
            };

            for (int i = 0; i < count; i += 1) {
                // Each added source copies the main source's routing, 3D settings and custom
                // curves, so every pooled voice sounds the same.
                var newSource = go.AddComponent<AudioSource>();
                newSource.outputAudioMixerGroup = source.outputAudioMixerGroup;
                newSource.bypassEffects = source.bypassEffects;
                newSource.bypassListenerEffects = source.bypassListenerEffects;
                newSource.bypassReverbZones = source.bypassReverbZones;
                newSource.priority = source.priority;
                newSource.pitch = source.pitch;
                newSource.panStereo = source.panStereo;
                newSource.spatialBlend = source.spatialBlend;
                newSource.reverbZoneMix = source.reverbZoneMix;
                newSource.dopplerLevel = source.dopplerLevel;
                newSource.spread = source.spread;
                newSource.rolloffMode = source.rolloffMode;
                newSource.minDistance = source.minDistance;
                newSource.maxDistance = source.maxDistance;
                foreach (var type in curveTypes) {
                    newSource.SetCustomCurve(type, source.GetCustomCurve(type));
                }
                newSource.playOnAwake = false;
                newSource.loop = false;
                newSource.hideFlags = HideFlags.HideAndDontSave;

                PoolSourceStatus(new SourceStatus(newSource));
            }
        }

        private void PoolSourceStatus(SourceStatus status) {
            // The subscription follows isPlaying for the life of the GameObject;
            // HandlePoolSoundStatus acts on it only when the value turns false.
            status
                .Source
                .ObserveEveryValueChanged(s => s.isPlaying, FrameCountType.Update, false)
                .TakeUntilDestroy(gameObject)
                .Subscribe(isPlaying => {
                    HandlePoolSoundStatus(status, isPlaying);
                });

            pool.Enqueue(status);
        }

        private void PlayingValuesUpdate() {
            foreach (var status in playing) {
                // The main source is the one being copied from, so it is skipped.
                if (status.Source == source) continue;

                // A source fading out after Stop keeps the fade's volume.
                if (status.LoopCount != 0) status.Source.volume = source.volume;
                status.Source.pitch = source.pitch;
                status.Source.panStereo = source.panStereo;
                status.Source.spatialBlend = source.spatialBlend;
                status.Source.reverbZoneMix = source.reverbZoneMix;
                status.Source.dopplerLevel = source.dopplerLevel;
                status.Source.spread = source.spread;
                status.Source.minDistance = source.minDistance;
                status.Source.maxDistance = source.maxDistance;
            }
        }

        private void HandlePoolSoundStatus(SourceStatus status, bool isPlaying) {
            if (isPlaying) return;
            if (debug) Debug.LogFormat("{0} stopped, {1}, {2}", gameObject.name, status.LoopCount, Time.time);
            
            // An endless count of -1 is never lowered and replays until Stop sets it to 0. Play()
            // starts a one-off play with 1, which drops to 0 here.
            if (status.LoopCount >= 1) status.LoopCount -= 1;
            
            if (status.LoopCount == 0) {
				// Only a status taken out of the playing list is queued again, so the same status
				// never sits in the queue twice.
				if (playing.Remove(status)) {
	                pool.Enqueue(status);
				}
            } else {
                // Replays on the same source with the remaining count, and picks the next clip by
                // mode.
                PlaySource(ref status);
            }
        }

        public void Play() {
            if (string.IsNullOrEmpty(masterAudioSound)) {
                // GetLoops(1) gives one play, or -1 when the source looped or the mode is Loop or
                // Shuffle.
                Play(GetLoops(1));
            } else {
                MasterAudio.PlaySound(masterAudioSound);
            }
        }

        public void Play(int loops) {
            if (clips.Length == 0) return;
            if (pool.Count == 0) {
                return;
            }

            if (pool.Count > 0) {
                SourceStatus status = pool.Dequeue();
                PlaySource(ref status, loops);
            } else if (playing.Count > 0) {
                SourceStatus status = playing[0];
                playing.RemoveAt(0);
                PlaySource(ref status, loops);
            }
        }

        public void Stop() {
            if (!string.IsNullOrEmpty(masterAudioSound)) {
                MasterAudio.StopAllOfSound(masterAudioSound);
                return;
            }

            if (debug) Debug.LogFormat("{0} stop, playing count: {1}, {2}", gameObject.name, playing.Count, Time.time);
            for (int i = 0; i < playing.Count; i += 1) {
                // A source still fading out from an earlier Stop keeps that fade and its restore
                // volume.
                if (fade.fade && playing[i].LoopCount == 0) continue;
                // Setting 0 first means that when the source stops, HandlePoolSoundStatus returns
                // it to the pool instead of replaying it.
                playing[i].LoopCount = 0;

                if (!fade.fade) {
                    playing[i].Source.Stop();
                } else {
                    var targetSource = playing[i].Source;
                    // Taken before the fade so the source is back at full level when it is reused.
                    var restoreVolume = targetSource.volume;
                    targetSource.DOFade(0f, fade.time)
                        .OnComplete(() => {
                            targetSource.Stop();
                            targetSource.volume = restoreVolume;
                        });
                }
            }

            if (mode == PlayMode.Loop) {
                // Resetting the index means the next Play in Loop mode starts again from the first
                // clip.
                sequentialIdx = 0;
            }
        }

        private int GetLoops(int loops) {
            if (loop || mode == PlayMode.Shuffle || mode == PlayMode.Loop) return -1;
            return loops;
        }

        private int GetRandomClipIndex(int currentIndex) {
            int newIndex = currentIndex;
            // Draws up to three tries per clip to get a clip other than the last one. With 4 clips
            // that is at most 12 draws; with 1 clip it always gives 0.
            for (int i = clips.Length * 3; newIndex == currentIndex && i > 0; i -= 1) {
                newIndex = UnityEngine.Random.Range(0, clips.Length);
            }
            return newIndex;
        }

        private void PlaySource(ref SourceStatus status) {
            PlaySource(ref status, GetLoops(status.LoopCount));
        }

        private void PlaySource(ref SourceStatus status, int loops) {
            if (clips.Length == 0) return;
            switch (mode) { 
                case PlayMode.Random:
                case PlayMode.Shuffle:
                    status.ClipIndex = GetRandomClipIndex(status.ClipIndex);
                    break;
                case PlayMode.Sequential:
                case PlayMode.Loop:
                    status.ClipIndex = sequentialIdx;
                    sequentialIdx += 1;
                    if (sequentialIdx >= clips.Length) sequentialIdx = 0;
                    break;
                case PlayMode.Solo:
                    // Solo ignores new requests while another source is playing; the dequeued
                    // status is not re-queued here. Its own replay goes on.
                    if (playing.Count > 0 && !playing.Contains(status)) return;
                    break;
                default: break;
            }

            status.ClipIndex = Mathf.Clamp(status.ClipIndex, 0, clips.Length);
            status.LoopCount = loops;

            if (debug) Debug.LogFormat("{0} play, loop count {1}", gameObject.name, status.LoopCount);
            var data = clips[status.ClipIndex];

            // The clip's volume is passed as the one-shot volume scale, on top of the source's own
            // volume.
            status.Source.PlayOneShot(data.clip, data.volume);
            status.Source.timeSamples = 0;
            // The Contains check stops a replaying source from being added to the list twice.
            if (!playing.Contains(status)) playing.Add(status);
        }
    }
}
