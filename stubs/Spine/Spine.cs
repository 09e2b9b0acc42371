// Stand-in for the Spine runtime (namespace Spine), not the real library: animations are names with a duration and timed events, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public Animation(string name, float duration)
		{
			Name = name;
			Duration = duration;
		}

		public string Name { get; private set; }
		public float Duration { get; set; }
		public readonly List<Event> Events = new List<Event>();
	}

	public class EventData
	{
		public EventData(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	public class Event
	{
		public Event(float time, EventData data)
		{
			Time = time;
			Data = data;
		}

		public float Time { get; private set; }
		public EventData Data { get; private set; }
		public string String { get; set; }
	}

	public class SkeletonData
	{
		const float DefaultDuration = 1f;
		public readonly List<Animation> Animations = new List<Animation>();

		/// <summary>
		/// A name that is not found gives a new one-second animation, added to Animations, in this
		/// stub; the real Spine FindAnimation returns null.
		/// </summary>
		public Animation FindAnimation(string animationName)
		{
			var found = Animations.Find(a => a.Name == animationName);
			if (found == null)
			{
				found = new Animation(animationName, DefaultDuration);
				Animations.Add(found);
			}
			return found;
		}
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data)
		{
			Data = data;
		}

		public SkeletonData Data { get; private set; }
		public bool FlipX { get; set; }
	}

	public class TrackEntry
	{
		public int TrackIndex { get; internal set; }
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float Delay { get; set; }
		public float TrackTime { get; set; }
		public float TrackEnd { get; set; } = float.MaxValue;
		public float TimeScale { get; set; } = 1f;
		public TrackEntry Next { get; internal set; }

		public event AnimationState.TrackEntryDelegate Start, End, Complete;
		public event AnimationState.TrackEntryEventDelegate Event;

		internal void OnStart()
		{
			Start?.Invoke(this);
		}

		internal void OnEnd()
		{
			End?.Invoke(this);
		}

		internal void OnComplete()
		{
			Complete?.Invoke(this);
		}

		internal void OnEvent(Event e)
		{
			Event?.Invoke(this, e);
		}
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Start, End, Complete;
		public event TrackEntryEventDelegate Event;

		static readonly List<AnimationState> live = new List<AnimationState>();
		readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
		readonly Func<SkeletonData> data;
		readonly Behaviour owner;

		static AnimationState()
		{
			// Every live state advances itself each engine tick while its owner is enabled and
			// active, and is dropped once the owner is destroyed; in the real runtime the Spine
			// component's own update drives AnimationState.Update.
			EngineLoop.OnTick += () =>
			{
				foreach (var state in live.ToArray())
				{
					if (state.owner == null)
					{
						live.Remove(state);
					}
					else if (state.owner.enabled && state.owner.gameObject.activeInHierarchy)
					{
						state.Update(Time.deltaTime);
					}
				}
			};
			EngineLoop.OnReset += () => live.Clear();
		}

		internal AnimationState(Behaviour owner, Func<SkeletonData> data)
		{
			this.owner = owner;
			this.data = data;
			live.Add(this);
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			tracks.TryGetValue(trackIndex, out entry);
			return entry;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, data().FindAnimation(animationName), loop);
		}

		public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			return AddAnimation(trackIndex, data().FindAnimation(animationName), loop, delay);
		}

		public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
		{
			var last = GetCurrent(trackIndex);
			if (last == null)
			{
				return SetAnimation(trackIndex, animation, loop);
			}
			while (last.Next != null)
			{
				last = last.Next;
			}
			// With a delay of zero or less, the queued entry starts where the last one ends: for a
			// looping last entry of duration 2 at TrackTime 3.5, that is at the next cycle end, 2
			// * (1 + 1) = 4. Unlike the real runtime, no mix duration is subtracted here.
			if (delay <= 0)
			{
				float d = last.Animation.Duration;
				delay += last.Loop && d > 0 ? d * (1 + (int)(last.TrackTime / d)) : Math.Max(d, last.TrackTime);
			}
			var entry = new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop, Delay = delay };
			last.Next = entry;
			return entry;
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
		{
			var entry = SetAnimation(trackIndex, new Animation("<empty>", 0f), false);
			entry.TrackEnd = mixDuration;
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			var current = GetCurrent(trackIndex);
			if (current == null)
			{
				return;
			}
			tracks.Remove(trackIndex);
			RaiseEnd(current);
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			var current = GetCurrent(trackIndex);
			tracks[trackIndex] = entry;
			if (current != null)
			{
				RaiseEnd(current);
			}
			entry.OnStart();
			Start?.Invoke(entry);
		}

		void RaiseEnd(TrackEntry entry)
		{
			entry.OnEnd();
			End?.Invoke(entry);
		}

		internal void Update(float delta)
		{
			foreach (var index in new List<int>(tracks.Keys))
			{
				var entry = GetCurrent(index);
				if (entry != null)
				{
					Advance(entry, delta * entry.TimeScale);
				}
			}
		}

		void Advance(TrackEntry entry, float delta)
		{
			if (delta <= 0)
			{
				return;
			}
			float from = entry.TrackTime, to = from + delta;
			entry.TrackTime = to;
			float d = entry.Animation.Duration;
			int lastCycle = d > 0 && entry.Loop ? (int)(to / d) : 0;
			for (int cycle = d > 0 && entry.Loop ? (int)(from / d) : 0; cycle <= lastCycle; cycle++)
			{
				foreach (var e in entry.Animation.Events.ToArray())
				{
					float at = cycle * d + e.Time;
					if ((at > from || (from == 0 && at == 0)) && at <= to && (entry.Loop || at <= d) && GetCurrent(entry.TrackIndex) == entry)
					{
						entry.OnEvent(e);
						Event?.Invoke(entry, e);
					}
				}
				float end = (cycle + 1) * d;
				if (end > from && end <= to || (d <= 0 && from == 0))
				{
					if (GetCurrent(entry.TrackIndex) != entry)
					{
						return;
					}
					entry.OnComplete();
					Complete?.Invoke(entry);
				}
			}
			if (GetCurrent(entry.TrackIndex) != entry)
			{
				return;
			}
			var next = entry.Next;
			if (next != null && to >= next.Delay)
			{
				next.TrackTime = 0f;
				SetCurrent(entry.TrackIndex, next);
				Advance(next, to - next.Delay);
			}
			else if (next == null && to >= entry.TrackEnd)
			{
				ClearTrack(entry.TrackIndex);
			}
		}
	}
}
