/*
 * Moves a block back and forth between two points on each physics step, and writes its state to
 * the database and reads it back. Enabled blocks sit in one static list. SaveAll walks that list.
 * Load empties it and rebuilds the current level's blocks from the moveBlock prefab.
 */
using System.Collections.Generic;
using Assets.Scripts.Dev.Scripts.Database;
using UnityEngine;

namespace NorbeLor.EnemyObject.MoveBlock
{
    /// <summary>
    /// A block that travels back and forth between its start and end points. Every moving block of
    /// the location registers itself; SaveAll stores where each one is and where it is heading, and
    /// Load puts them back.
    /// </summary>
    public class MoveBlock : MonoBehaviour
    {
        /// <summary>
        /// Static, so it outlives any single block. OnEnable adds a block without duplicates,
        /// OnDestroy removes it, and Load clears it.
        /// </summary>
        static readonly List<MoveBlock> instanceList = new List<MoveBlock>();

        public Rigidbody2D rb;
        public float speed = 1f;
        public Vector2 startPosition;
        public Vector2 endPosition;
        public bool toForward = true;

        /// <summary>
        /// Holds the last saved or loaded record, so Save can skip a block that has not changed.
        /// </summary>
        DBDataMoveBlock _data;

        void OnEnable()
        {
            if (!instanceList.Contains(this))
                instanceList.Add(this);
        }

        void OnDestroy()
        {
            instanceList.Remove(this);
        }

        void FixedUpdate()
        {
            Vector2 target = toForward ? endPosition : startPosition;
            Vector2 pos = transform.position;
            // MoveTowards never overshoots. With speed 1 and a 0.02 s step the block moves 0.02
            // units per step and lands exactly on the target.
            Vector2 next = Vector2.MoveTowards(pos, target, speed * Time.fixedDeltaTime);

            // With a body the physics engine moves the block. Otherwise the transform jumps there
            // and keeps its z.
            if (rb != null)
                rb.MovePosition(next);
            else
                transform.position = new Vector3(next.x, next.y, transform.position.z);

            if ((target - next).magnitude < 0.01f)
                toForward = !toForward;
        }

        void Save()
        {
            if (_data == null)
                _data = new DBDataMoveBlock();

            Vector2 pos = transform.position;
            // Unit direction times speed. At (0,0) heading for (3,4) with speed 2 this gives
            // (1.2,1.6); at the target it is zero.
            Vector2 velocity = ((toForward ? endPosition : startPosition) - pos).normalized * speed;
            // No write when position and heading match the record and its OID is not negative.
            if (_data.positionX == pos.x && _data.positionY == pos.y && _data.ToForward == toForward && _data.OID >= 0)
                return;

            _data.positionX = pos.x;
            _data.positionY = pos.y;
            _data.positionStartX = startPosition.x;
            _data.positionStartY = startPosition.y;
            _data.positionEndX = endPosition.x;
            _data.positionEndY = endPosition.y;
            _data.velocityX = velocity.x;
            _data.velocityY = velocity.y;
            _data.ToForward = toForward;

            DBController.Instance.AddObject<DBDataMoveBlock>(_data);
        }

        public static void SaveAll()
        {
            // Iterates over a copy of the list. The null check skips blocks that were destroyed.
            foreach (var block in instanceList.ToArray())
            {
                if (block != null)
                    block.Save();
            }
        }

        public static void Load()
        {
            // Cleared first because each spawned block registers itself in OnEnable.
            instanceList.Clear();

            GameObject prefab = PrefabLibrary.Instance.prefabList.Find(x => x.type == PrefabLibrary.PrefabType.moveBlock).prefab;
            if (prefab == null)
                return;

            foreach (var data in DBController.Instance.GetObjects<DBDataMoveBlock>(LevelController.currentLevel))
            {
                GameObject o = Instantiate(prefab, new Vector3(data.positionX, data.positionY, 0), Quaternion.identity);
                o.transform.SetParent(Map.Instance.transform);
                o.SetActive(true);

                var block = o.GetComponent<MoveBlock>();
                // Attaching the loaded record lets the next Save compare against it.
                block._data = data;
                block.startPosition = new Vector2(data.positionStartX, data.positionStartY);
                block.endPosition = new Vector2(data.positionEndX, data.positionEndY);
                block.toForward = data.ToForward;
            }
        }
    }
}
