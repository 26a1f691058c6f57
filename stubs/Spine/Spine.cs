// Part of the stand-in for the Spine runtime: skeleton data, Skeleton, Slot, Attachment, events and AnimationState.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
	/// <summary>
	/// Count here is always Items.Length, whereas in Spine the Items array can be longer than
	/// Count, with unused entries past it.
	/// </summary>
	public class ExposedList<T> : IEnumerable<T>
	{
		public T[] Items;
		public int Count { get { return Items.Length; } }
		internal ExposedList(IEnumerable<T> items) { Items = items.ToArray(); }
		public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)Items).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class Attachment
	{
		internal string Name;
		internal Attachment(string name) { Name = name; }
	}

	internal class SlotData
	{
		internal int Index;
		internal string Name;
		internal SlotData(int index, string name) { Index = index; Name = name; }
	}

	public class Skin
	{
		internal Dictionary<int, List<Attachment>> attachments = new Dictionary<int, List<Attachment>>();
		internal List<Attachment> For(int slotIndex) { return attachments.TryGetValue(slotIndex, out List<Attachment> l) ? l : new List<Attachment>(); }
		public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments) { attachments.AddRange(For(slotIndex)); }
	}

	public class SkeletonData
	{
		internal List<SlotData> slots = new List<SlotData>();
		internal List<Animation> animations = new List<Animation>();
		public Skin defaultSkin = new Skin();
		internal Animation FindAnimation(string name) { return animations.FirstOrDefault(a => a.Name == name); }
	}

	public class Slot
	{
		internal SlotData Data;
		public Attachment attachment;
		public float A = 1f;
		internal Slot(SlotData data, Attachment setup) { Data = data; attachment = setup; }
	}

	public class Skeleton
	{
		public SkeletonData data;
		public ExposedList<Slot> slots;
		public float a = 1f;

		internal Skeleton(SkeletonData data)
		{
			this.data = data;
			slots = new ExposedList<Slot>(data.slots.Select(s => new Slot(s, data.defaultSkin.For(s.Index).FirstOrDefault())));
		}

		/// <summary>Throws, as Spine does, when the slot or the skin attachment does not exist.</summary>
		public void SetAttachment(string slotName, string attachmentName)
		{
			Slot slot = slots.FirstOrDefault(s => s.Data.Name == slotName);
			if (slot == null) throw new ArgumentException("Slot not found: " + slotName);
			if (attachmentName == null) { slot.attachment = null; return; }
			// Only the default skin is searched, whereas Spine looks in the skeleton's current
			// skin first and then in the default skin.
			slot.attachment = data.defaultSkin.For(slot.Data.Index).FirstOrDefault(x => x.Name == attachmentName)
				?? throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
		}
	}

	internal class Animation
	{
		internal List<Event> events = new List<Event>();
		public string Name { get; private set; }
		internal float Duration;
		internal Animation(string name, float duration) { Name = name; Duration = duration; }
	}

	public class EventData
	{
		public string Name { get; private set; }
		internal EventData(string name) { Name = name; }
	}

	public class Event
	{
		public EventData Data { get; private set; }
		internal float Time;
		public string String;
		internal Event(float time, EventData data) { Time = time; Data = data; }
	}

	public class TrackEntry
	{
		internal bool fresh = true;
		internal Animation Animation;
		internal bool Loop;
		internal float Time;
	}

	public delegate void StartEndDelegate(AnimationState state, int trackIndex);
	public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

	/// <summary>
	/// Tracks advance in game time: events fire as their times pass, and a
	/// non-looping track is cleared after its duration, raising End (as replacing or clearing a track does).
	/// </summary>
	public class AnimationState
	{
		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		public float TimeScale = 1f;
		/// <summary>
		/// Of Spine's track events, only End and Event exist here; Start, Interrupt, Complete and
		/// Dispose are never raised.
		/// </summary>
		public event StartEndDelegate End;
		public event EventDelegate Event;

		internal AnimationState(SkeletonData data) { this.data = data; }

		internal TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		internal IEnumerable<KeyValuePair<int, TrackEntry>> Tracks() { return tracks.Select((t, i) => new KeyValuePair<int, TrackEntry>(i, t)).Where(p => p.Value != null); }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Animation anim = data.FindAnimation(animationName) ?? throw new ArgumentException("Animation not found: " + animationName);
			ClearTrack(trackIndex);
			var entry = new TrackEntry { Animation = anim, Loop = loop };
			tracks[trackIndex] = entry;
			return entry;
		}

		internal void ClearTrack(int trackIndex)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			if (tracks[trackIndex] == null) return;
			tracks[trackIndex] = null;
			End?.Invoke(this, trackIndex);
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry e = tracks[i];
				if (e == null) continue;
				float last = e.fresh ? -1e-6f : e.Time, dur = e.Animation.Duration;
				e.fresh = false;
				e.Time += delta * TimeScale;
				float now = e.Time;
				if (e.Loop)
				{
					if (dur <= 0) continue;
					for (int k = (int)Math.Floor(last / dur); k <= (int)Math.Floor(now / dur); k++)
						foreach (Event ev in e.Animation.events.ToArray())
						{
							float t = ev.Time + k * dur;
							if (t > last && t <= now && tracks[i] == e) Event?.Invoke(this, i, ev);
						}
					continue;
				}
				foreach (Event ev in e.Animation.events.ToArray())
					if (ev.Time > last && ev.Time <= now && tracks[i] == e) Event?.Invoke(this, i, ev);
				// Spine does not clear a finished non-looping entry: it stays on its track, and
				// End comes only when the track is replaced or cleared.
				if (last < dur && now >= dur && tracks[i] == e)
				{
					if (tracks[i] == e) ClearTrack(i);
				}
			}
		}
	}
}
