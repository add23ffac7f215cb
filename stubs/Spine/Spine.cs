// Stand-in for the Spine runtime's core (spine-csharp): AnimationState with its tracks, TrackEntry, the
// animation, Event/EventData, Skeleton, Slot, Skin and Attachment, written from the game's calls. Nothing is
// posed or drawn: an animation is a name, a duration and its events; a skeleton is its slots and the attachments
// in them. The skeleton data is given by the host through Spine.Unity.SkeletonDataAsset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    // Not in the runtime under this shape: the definitions a SkeletonDataAsset holds.
    internal sealed class SkeletonData
    {
        internal readonly List<string> slotNames = new List<string>();
        internal readonly List<string> setupAttachments = new List<string>();
        internal readonly Dictionary<string, SpineAnimation> animations = new Dictionary<string, SpineAnimation>();
        internal readonly List<Skin> skins = new List<Skin>();

        internal SkeletonData() { skins.Add(new Skin("default")); }

        internal Skin DefaultSkin { get { return skins[0]; } }

        internal Skin FindSkin(string name) { return skins.FirstOrDefault(s => s.Name == name); }

        internal int FindSlotIndex(string name) { return name == null ? -1 : slotNames.IndexOf(name); }
    }

    /// <summary>
    /// One of the skeleton's animations: a name, a duration and its events. The runtime calls this class Animation;
    /// it has another name here because the game's files import both Spine and UnityEngine and name
    /// UnityEngine.Animation unqualified, which a second Animation type would make ambiguous.
    /// </summary>
    public sealed class SpineAnimation
    {
        internal readonly List<Event> events = new List<Event>();

        internal SpineAnimation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        public string name { get { return Name; } }

        public float Duration { get; internal set; }

        public override string ToString() { return Name; }
    }

    public sealed class EventData
    {
        internal EventData(string name) { Name = name; }

        public string Name { get; }

        public override string ToString() { return Name; }
    }

    public sealed class Event
    {
        internal Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public EventData Data { get; }

        public float Time { get; }

        public override string ToString() { return Data.Name; }
    }

    public class Attachment
    {
        internal Attachment(string name) { Name = name; }

        public string Name { get; }

        public override string ToString() { return Name; }
    }

    public class Skin
    {
        private readonly List<KeyValuePair<int, Attachment>> attachments = new List<KeyValuePair<int, Attachment>>();

        internal Skin(string name) { Name = name; }

        public string Name { get; }

        internal void Add(int slotIndex, Attachment attachment)
        {
            attachments.RemoveAll(p => p.Key == slotIndex && p.Value.Name == attachment.Name);
            attachments.Add(new KeyValuePair<int, Attachment>(slotIndex, attachment));
        }

        internal Attachment GetAttachment(int slotIndex, string name)
        {
            return attachments.FirstOrDefault(p => p.Key == slotIndex && p.Value.Name == name).Value;
        }

        /// <summary>Adds this skin's attachments for the slot to the list.</summary>
        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> attachments)
        {
            foreach (var p in this.attachments)
                if (p.Key == slotIndex) attachments.Add(p.Value);
        }

        public override string ToString() { return Name; }
    }

    public class Slot
    {
        private readonly string slotName;

        internal Slot(string name) { slotName = name; }

        public Attachment Attachment { get; set; }

        public Attachment attachment
        {
            get { return Attachment; }
            set { Attachment = value; }
        }

        /// <summary>The slot's name.</summary>
        public override string ToString() { return slotName; }
    }

    public class Skeleton
    {
        internal readonly SkeletonData data;
        private readonly List<Slot> slots = new List<Slot>();
        public bool flipX;

        internal Skeleton(SkeletonData data)
        {
            this.data = data;
            for (int i = 0; i < data.slotNames.Count; i++)
            {
                var slot = new Slot(data.slotNames[i]);
                string setup = data.setupAttachments[i];
                if (setup != null) slot.Attachment = data.DefaultSkin.GetAttachment(i, setup);
                slots.Add(slot);
            }
        }

        public bool FlipX { get { return flipX; } set { flipX = value; } }

        /// <summary>The skeleton's slots, in their order.</summary>
        public List<Slot> Slots { get { return slots; } }

        /// <summary>The skin set by SetSkin; null until then (the default skin still supplies attachments).</summary>
        public Skin skin { get; private set; }

        public Slot FindSlot(string slotName)
        {
            int i = FindSlotIndex(slotName);
            return i < 0 ? null : slots[i];
        }

        public int FindSlotIndex(string slotName) { return data.FindSlotIndex(slotName); }

        /// <summary>
        /// Sets the skin. With no skin before, each slot's setup attachment is taken from the new skin if it has one;
        /// otherwise the new skin's attachment replaces each attachment of the old skin that was in place.
        /// </summary>
        public void SetSkin(string skinName)
        {
            var newSkin = data.FindSkin(skinName);
            if (newSkin == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            for (int i = 0; i < slots.Count; i++)
            {
                var slot = slots[i];
                if (skin == null)
                {
                    string setup = data.setupAttachments[i];
                    var a = setup == null ? null : newSkin.GetAttachment(i, setup);
                    if (a != null) slot.Attachment = a;
                }
                else if (slot.Attachment != null && skin.GetAttachment(i, slot.Attachment.Name) == slot.Attachment)
                {
                    var a = newSkin.GetAttachment(i, slot.Attachment.Name);
                    if (a != null) slot.Attachment = a;
                }
            }
            skin = newSkin;
        }

        /// <summary>The named attachment for the slot, from the skin, else from the default skin; null if none.</summary>
        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            return GetAttachment(FindSlotIndex(slotName), attachmentName);
        }

        private Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            if (slotIndex < 0 || attachmentName == null) return null;
            return skin?.GetAttachment(slotIndex, attachmentName) ?? data.DefaultSkin.GetAttachment(slotIndex, attachmentName);
        }

        /// <summary>Puts the named attachment in the slot (null empties it); an unknown slot or attachment throws.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            int i = FindSlotIndex(slotName);
            if (i < 0) throw new Exception("Slot not found: " + slotName);
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(i, attachmentName);
                if (attachment == null) throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            }
            slots[i].Attachment = attachment;
        }
    }

    public class TrackEntry
    {
        internal readonly SpineAnimation anim;
        internal readonly int index;
        internal readonly bool loop;
        internal float time;
        internal bool completed;

        internal TrackEntry(int index, SpineAnimation anim, bool loop)
        {
            this.index = index;
            this.anim = anim;
            this.loop = loop;
        }

        public SpineAnimation Animation { get { return anim; } }

        public SpineAnimation animation { get { return anim; } }

        public int TrackIndex { get { return index; } }

        public int trackIndex { get { return index; } }

        /// <summary>Whether the animation repeats (read by the host).</summary>
        public bool Loop { get { return loop; } }

        /// <summary>Seconds since the entry started; setting it moves the playhead without firing events.</summary>
        public float TrackTime
        {
            get { return time; }
            set
            {
                time = value;
                if (time < anim.Duration) completed = false;
            }
        }

        public float trackTime
        {
            get { return TrackTime; }
            set { TrackTime = value; }
        }

        /// <summary>Whether the animation has played to its end at least once.</summary>
        public bool IsComplete { get { return time >= anim.Duration; } }

        public override string ToString() { return anim.Name; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        /// <summary>An entry began (SetAnimation).</summary>
        public event TrackEntryDelegate Start;

        /// <summary>An entry was replaced or its track cleared.</summary>
        public event TrackEntryDelegate End;

        /// <summary>An entry's animation reached its end: each loop of a looping one, once for one that does not loop.</summary>
        public event TrackEntryDelegate Complete;

        /// <summary>A Spine event of the animation was passed.</summary>
        public event TrackEntryEventDelegate Event;

        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly Queue<Action> queue = new Queue<Action>();
        private bool draining;

        internal AnimationState(SkeletonData data) { this.data = data; }

        public float TimeScale { get; set; } = 1f;

        /// <summary>Starts the named animation on the track now, ending the entry that was there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (animationName == null || !data.animations.TryGetValue(animationName, out var anim))
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            if (trackIndex < 0) throw new ArgumentOutOfRangeException(nameof(trackIndex));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var old = tracks[trackIndex];
            var entry = new TrackEntry(trackIndex, anim, loop);
            tracks[trackIndex] = entry;
            if (old != null) queue.Enqueue(() => End?.Invoke(old));
            queue.Enqueue(() => Start?.Invoke(entry));
            Drain();
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            var old = GetCurrent(trackIndex);
            if (old == null) return;
            tracks[trackIndex] = null;
            queue.Enqueue(() => End?.Invoke(old));
            Drain();
        }

        /// <summary>Advances every track by delta seconds (times TimeScale), firing the events and completions passed.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null) continue;
                float from = entry.time, to = from + delta;
                entry.time = to;
                float duration = entry.anim.Duration;
                var times = entry.anim.events.Select(e => e.Time).ToList();
                foreach (int e in ClipClock.Passed(from, to, duration, entry.loop, times))
                {
                    var ev = entry.anim.events[e];
                    queue.Enqueue(() => Event?.Invoke(entry, ev));
                }
                if (entry.loop)
                {
                    int ends = duration > 0f ? ClipClock.LoopEnds(from, to, duration) : (to > from ? 1 : 0);
                    for (int n = 0; n < ends; n++) queue.Enqueue(() => Complete?.Invoke(entry));
                }
                else if (!entry.completed && to >= duration)
                {
                    entry.completed = true;
                    queue.Enqueue(() => Complete?.Invoke(entry));
                }
            }
            Drain();
        }

        // Listeners run one after another; what they start while running is queued behind, as in the runtime.
        private void Drain()
        {
            if (draining) return;
            draining = true;
            try
            {
                while (queue.Count > 0) queue.Dequeue()();
            }
            catch
            {
                queue.Clear();
                throw;
            }
            finally
            {
                draining = false;
            }
        }
    }
}
