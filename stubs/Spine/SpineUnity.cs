// Stand-in for the Spine runtime's Unity side (spine-unity): SkeletonDataAsset, SkeletonRenderer and
// SkeletonAnimation, written from the game's calls. The renderer draws nothing; SkeletonAnimation keeps the
// skeleton and its AnimationState and advances them each frame in its Update, as the runtime does.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// The skeleton's definitions. Not in the runtime under this shape: the host fills it with AddSlot,
    /// AddAttachment, AddAnimation and AddEvent instead of loading exported skeleton files.
    /// </summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
        internal readonly SkeletonData data = new SkeletonData();

        /// <summary>Not in the runtime: adds a slot, with the attachment it shows in the setup pose (put in the default skin).</summary>
        public void AddSlot(string slotName, string setupAttachmentName = null)
        {
            if (data.FindSlotIndex(slotName) < 0)
            {
                data.slotNames.Add(slotName);
                data.setupAttachments.Add(setupAttachmentName);
            }
            else data.setupAttachments[data.FindSlotIndex(slotName)] = setupAttachmentName;
            if (setupAttachmentName != null) AddAttachment("default", slotName, setupAttachmentName);
        }

        /// <summary>Not in the runtime: adds an attachment for a slot to a skin (made if new; "default" is the default skin).</summary>
        public void AddAttachment(string skinName, string slotName, string attachmentName)
        {
            int i = data.FindSlotIndex(slotName);
            if (i < 0) { AddSlot(slotName); i = data.FindSlotIndex(slotName); }
            var skin = data.FindSkin(skinName);
            if (skin == null) { skin = new Skin(skinName); data.skins.Add(skin); }
            skin.Add(i, new Attachment(attachmentName));
        }

        /// <summary>Not in the runtime: adds an animation of the given duration in seconds.</summary>
        public void AddAnimation(string name, float duration)
        {
            if (data.animations.TryGetValue(name, out var anim)) anim.Duration = duration;
            else data.animations[name] = new SpineAnimation(name, duration);
        }

        /// <summary>Not in the runtime: adds a named Spine event at a time (seconds) of an animation added before.</summary>
        public void AddEvent(string animationName, string eventName, float time)
        {
            if (!data.animations.TryGetValue(animationName, out var anim))
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            anim.events.Add(new Event(time, new EventData(eventName)));
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        [NonSerialized] private Skeleton skeletonField;
        [NonSerialized] internal bool valid;

        public Skeleton skeleton { get { return skeletonField; } }

        public Skeleton Skeleton { get { return skeletonField; } }

        /// <summary>
        /// Builds the skeleton from the data asset, with initialSkinName's skin (unless it is the default skin).
        /// Does nothing when already built unless overwrite; without a data asset nothing is built.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            valid = false;
            skeletonField = null;
            if (skeletonDataAsset == null) return;
            skeletonField = new Skeleton(skeletonDataAsset.data);
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeletonField.SetSkin(initialSkinName);
            valid = true;
        }

        public virtual void Awake() { Initialize(false); }

        /// <summary>Builds the mesh in the runtime; nothing is drawn here.</summary>
        public virtual void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized] private AnimationState stateField;
        [SerializeField] private string _animationName;

        public bool loop;
        public float timeScale = 1f;

        public AnimationState state { get { return stateField; } }

        /// <summary>
        /// The animation on track 0. Setting a name other than the last one set plays it on track 0, looping per
        /// loop; setting null or "" clears track 0. Before the skeleton is built the name is kept for Initialize.
        /// </summary>
        public string AnimationName
        {
            get
            {
                if (!valid || stateField == null) return _animationName;
                var entry = stateField.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value) return;
                _animationName = value;
                if (!valid || stateField == null) return;
                if (string.IsNullOrEmpty(value)) stateField.ClearTrack(0);
                else stateField.SetAnimation(0, value, loop);
            }
        }

        /// <summary>Builds the skeleton and a new AnimationState (listeners of the old one are dropped), then starts AnimationName.</summary>
        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            stateField = null;
            base.Initialize(overwrite);
            if (!valid) return;
            stateField = new AnimationState(skeletonDataAsset.data);
            if (!string.IsNullOrEmpty(_animationName))
            {
                stateField.SetAnimation(0, _animationName, loop);
                Update(0f);
            }
        }

        /// <summary>Advances by Time.deltaTime; the player loop calls it every frame, as the engine calls Update.</summary>
        public void Update() { Update(Time.deltaTime); }

        /// <summary>Advances the AnimationState by deltaTime times timeScale.</summary>
        public void Update(float deltaTime)
        {
            if (!valid || stateField == null) return;
            stateField.Update(deltaTime * timeScale);
        }
    }
}

namespace Spine.Unity.Modules
{
    // The game imports this namespace but uses nothing from it; a namespace exists only through a type in it.
    internal static class ModulesNamespace { }
}
