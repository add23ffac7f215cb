/*
 * Keeps a stone rolling from a start block toward an end block, and saves and restores the two
 * blocks' positions in the level database. Each instance joins the static blockList in Start and
 * leaves it in OnDestroy. SaveAll walks that list, and each instance whose isSave flag is set
 * writes its block positions through DBController. Assigning data moves both blocks to the stored
 * coordinates. On enable the component hooks the stone's MoveBlock end callback, so each arrival
 * teleports the stone back to the start block and the run repeats.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Dev.Scripts.Database;

namespace NorbeLor.EnemyObject.BlockGenerator
{
    public class BlockGenerator : ICanBeInTemplate
    {
        /// <summary>
        /// Registry that SaveAll walks. Only objects that have run Start are in it, so an instance
        /// that never became active is not saved.
        /// </summary>
        public static List<BlockGenerator> blockList = new List<BlockGenerator>();

        public Transform startBlock;
        public Transform endBlock;
        public Transform rollStone;

        private DBDataBoxGenerator _data;
        /// <summary>
        /// Assigning a record immediately repositions both blocks through LoadData. Assigning null
        /// stores null and leaves the blocks where they are.
        /// </summary>
        public DBDataBoxGenerator data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;

                LoadData();
            }
        }
        public GuidForObject GuidForObject
        {
            get
            {
                // Resolved once from the same GameObject and cached in the field declared below.
                if (guidForObject == null)
                {
                    guidForObject = GetComponent<GuidForObject>();
                }
                return guidForObject;
            }
        }
        public System.Guid ItemGUID
        {
            get
            {
                return GuidForObject.ItemGUID;
            }
        }
        public string ItemGUIDString
        {
            get
            {
                return GuidForObject.ItemGUIDString;
            }
        }

        /// <summary>
        /// Gate for Save. When false, SaveAll skips this generator entirely and no record is
        /// created or written.
        /// </summary>
        public bool isSave { get; set; }
        private void Start()
        {
            blockList.Add(this);
        }
        private void OnDestroy()
        {
            blockList.Remove(this);
        }

        public static void SaveAll()
        {
            blockList.ForEach(x => x.Save());
        }

        private GuidForObject guidForObject;
        public void Save()
        {
            if (!isSave) return;

            if (_data == null)
            {
                // A generator placed without a loaded record gets a fresh one on its first save,
                // and that one object is reused afterwards.
                _data = new DBDataBoxGenerator();
            }
            // Ties the record to this object's persistent GUID so the database entry matches the
            // scene object.
            _data.Guid = ItemGUIDString;

            // Only the x and y of the two block transforms are stored. The stone's position is not
            // saved.
            _data.positionX = startBlock.position.x;
            _data.positionY = startBlock.position.y;
            _data.positionEndX = endBlock.position.x;
            _data.positionEndY = endBlock.position.y;

            DBController.Instance.AddObject(_data, false);
        }
        private void LoadData()
        {
            if (_data == null)
            {
                return;
            }

            // Z is forced to 0, so blocks restored from a record always sit on the z = 0 plane.
            startBlock.position = new Vector3(_data.positionX, _data.positionY, 0);
            endBlock.position = new Vector3(_data.positionEndX, _data.positionEndY, 0);
        }

        private void OnEnable()
        {
            MoveBlock move = rollStone.GetComponent<MoveBlock>();
            // Plain assignment replaces any handler previously set on the stone, so only this
            // generator reacts to its arrival.
            move.OnEnd = MoveComplited;
        }
        private void OnDisable()
        {

        }
        void MoveComplited()
        {
            // Returns the stone to the start block. MoveBlock then pushes it toward its own
            // endPoint again, which gives a repeating roll.
            rollStone.transform.position = startBlock.position;
        }
        public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null)
        {
            // Clears the map zone at the spawn point before the clone appears there.
            MapController.Instance.ExplodeZone(0, new Vector2(posX, posY));
            GameObject temp = Instantiate(this.gameObject, new Vector3(posX, posY), Quaternion.identity);
            // Instantiate copies the template's active state, so the clone is activated explicitly
            // in case the template is kept inactive.
            temp.SetActive(true);
        }
    }
}
