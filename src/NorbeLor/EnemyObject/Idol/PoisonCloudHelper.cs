/*
 * Grows a poison cloud inside one unit cell, starting from the side or sides its gas arrived from,
 * until it fills the cell, and then reports completion. OnEnable resets emission and the source
 * list. Init wires the trigger callbacks and records the first source, and SetStartFilling can add
 * further sources, each new one resetting the starting shape in CheckStartSize. Every frame,
 * Update widens the particle shape box toward 1×1, raises emission toward emissionSize and slides
 * the emitter to the centre, keeping the box collider matched. When all three targets are reached
 * it raises OnFill once with its position and stops. With ExecuteInEditMode, these callbacks also
 * run in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorbeLor.EnemyObject.Idol
{
    [ExecuteInEditMode]
    public class PoisonCloudHelper : MonoBehaviour
    {
        public enum SourceCloud
        {
            left,
            right,
            top,
            down
        }
        /// <summary>
        /// Raised with this cloud's world position once the cell is full.
        /// </summary>
        public System.Action<Vector3> OnFill;

        public System.Action<Collider2D> TriggerEnter;
        public System.Action<Collider2D> TriggerExit;

        public ParticleSystem ps;
        public BoxCollider2D boxColl;

        public TriggerHelper triggerHelper;
        /// <summary>
        /// Seconds for the box to grow from 0 to 1. For example, 4 gives 0.25 per second.
        /// </summary>
        public float speed = 4;
        /// <summary>
        /// Target emission rate reached when the cloud is full.
        /// </summary>
        public float emissionSize;

        /// <summary>
        /// Directions the gas has entered from; each direction appears at most once.
        /// </summary>
        private List<SourceCloud> sourceList = new List<SourceCloud>();
        /// <summary>
        /// True from enable until the cell fills. Afterwards Init and Update do nothing.
        /// </summary>
        private bool isActive;

        private ParticleSystem.EmissionModule em;
        private ParticleSystem.ShapeModule sm;
        private Transform et;

        private void OnEnable()
        {
            // Particle modules are handles into the system, so later writes through them change
            // the live emitter.
            em = ps.emission;
            sm = ps.shape;
            et = ps.transform;
            // Emission starts at zero and is ramped up by Update.
            em.rateOverTimeMultiplier = 0;
            sourceList.Clear();
            isActive = true;
        }

        public void Init(Vector3 source)
        {
            // A cloud that has already filled ignores further sources.
            if (!isActive)
                return;
            // Plain assignment replaces whatever callbacks the trigger helper held before.
            triggerHelper.OnEnter = TriggerEnter;
            triggerHelper.OnExit = TriggerExit;
            SetStartFilling(source);
        }
        public void SetStartFilling(Vector3 source)
        {
            // A source exactly level with the centre on an axis adds nothing for that axis. A
            // diagonal source adds one horizontal and one vertical entry.
            if (source.x < transform.position.x)
            {
                // A repeated direction returns at once, skipping the vertical check and the shape
                // reset, so growth already in progress is not restarted.
                if (sourceList.Contains(SourceCloud.left))
                    return;
                sourceList.Add(SourceCloud.left);
            }
            else if (source.x > transform.position.x)
            {
                if (sourceList.Contains(SourceCloud.right))
                    return;
                sourceList.Add(SourceCloud.right);
            }
            if (source.y > transform.position.y)
            {
                if (sourceList.Contains(SourceCloud.top))
                    return;
                sourceList.Add(SourceCloud.top);
            }
            else if (source.y < transform.position.y)
            {
                if (sourceList.Contains(SourceCloud.down))
                    return;
                sourceList.Add(SourceCloud.down);
            }
            // Also reached with no entries when the source is exactly at the centre;
            // CheckStartSize then treats it as full.
            CheckStartSize();
        }

        public void DeactiveEmition()
        {
            try
            {
                // Only the emission rate is zeroed here; growth state and isActive are left
                // unchanged.
                em.rateOverTimeMultiplier = 0;
            }
            catch { }
        }

        private void Update()
        {
            if (!isActive)
                return;

            // Exact comparisons hold because the updates below clamp to exactly 1, 0 and
            // emissionSize.
            if (sm.box.x == 1 && sm.box.y == 1 && et.localPosition == Vector3.zero && em.rateOverTimeMultiplier == emissionSize)
            {
                if (OnFill != null)
                    OnFill(transform.position);
                isActive = false;
                return;
            }

            // Example: speed 4 and deltaTime 0.02 add 0.005 per frame, so a box starting at 0
            // reaches 1 after 200 frames, or 4 seconds.
            sm.box = new Vector3(Mathf.Min(1, sm.box.x + 1 / speed * Time.deltaTime), Mathf.Min(1, sm.box.y + 1 / speed * Time.deltaTime), 0);
            em.rateOverTimeMultiplier = Mathf.Min(emissionSize, em.rateOverTimeMultiplier + emissionSize / speed * Time.deltaTime);
            // The emitter offset shrinks toward zero by 0.5/speed per second while keeping its
            // sign. A 0.5 offset therefore reaches the centre in the same time the box grows from
            // 0 to 1.
            et.localPosition = new Vector3(Mathf.Max(0, Mathf.Abs(et.localPosition.x) - 0.5f / speed * Time.deltaTime) * Mathf.Sign(et.localPosition.x),
                Mathf.Max(0, Mathf.Abs(et.localPosition.y) - 0.5f / speed * Time.deltaTime) * Mathf.Sign(et.localPosition.y), 0);
            // The collider copies the particle shape so the damage area matches the visible cloud.
            boxColl.offset = et.localPosition;
            boxColl.size = sm.box;
        }

        /// <summary>
        /// Chooses the starting box and emitter offset from the source set. One source gives a
        /// strip along that edge: down gives a 1×0 box at y -0.5. Two opposite sources, or zero,
        /// three or four, fill the cell at once. Two adjacent sources give a zero-size box at their
        /// shared corner, for example top and right give (0.5, 0.5).
        /// </summary>
        void CheckStartSize()
        {
            switch (sourceList.Count)
            {
                case 1:
                    {
                        switch (sourceList[0])
                        {
                            case SourceCloud.down:
                                {
                                    sm.box = new Vector3(1, 0, 0);
                                    et.localPosition = new Vector3(0, -0.5f, 0);
                                    break;
                                }
                            case SourceCloud.left:
                                {
                                    sm.box = new Vector3(0, 1, 0);
                                    et.localPosition = new Vector3(-0.5f, 0, 0);
                                    break;
                                }
                            case SourceCloud.right:
                                {
                                    sm.box = new Vector3(0, 1, 0);
                                    et.localPosition = new Vector3(0.5f, 0, 0);
                                    break;
                                }
                            // Reached only for top with a single source; it mirrors the down case
                            // at y +0.5.
                            default:
                                {
                                    sm.box = new Vector3(1, 0, 0);
                                    et.localPosition = new Vector3(0, 0.5f, 0);
                                    break;
                                }
                        }
                        break;
                    }
                case 2:
                    {
                        if ((sourceList.Contains(SourceCloud.down) && sourceList.Contains(SourceCloud.top)) ||
                                                        (sourceList.Contains(SourceCloud.left) && sourceList.Contains(SourceCloud.right)))
                        {
                            sm.box = new Vector3(1, 1, 0);
                            et.localPosition = new Vector3(0, 0, 0);
                        }
                        else if (sourceList.Contains(SourceCloud.top) && sourceList.Contains(SourceCloud.right))
                        {
                            sm.box = new Vector3(0, 0, 0);
                            et.localPosition = new Vector3(0.5f, 0.5f, 0);
                        }
                        else if (sourceList.Contains(SourceCloud.down) && sourceList.Contains(SourceCloud.right))
                        {
                            sm.box = new Vector3(0, 0, 0);
                            et.localPosition = new Vector3(0.5f, -0.5f, 0);
                        }
                        else if (sourceList.Contains(SourceCloud.down) && sourceList.Contains(SourceCloud.left))
                        {
                            sm.box = new Vector3(0, 0, 0);
                            et.localPosition = new Vector3(-0.5f, -0.5f, 0);
                        }
                        else if (sourceList.Contains(SourceCloud.top) && sourceList.Contains(SourceCloud.left))
                        {
                            sm.box = new Vector3(0, 0, 0);
                            et.localPosition = new Vector3(-0.5f, 0.5f, 0);
                        }
                        break;
                    }
                default:
                    {
                        sm.box = new Vector3(1, 1, 0);
                        et.localPosition = Vector3.zero;
                        break;
                    }
            }
            boxColl.offset = et.localPosition;
            boxColl.size = sm.box;
        }
    }
}
