/*
 * Spike hazards that sit on one side of a map cell. Each spike fits a thin box trigger and rotates
 * its graphic toward the side given by its type, then hurts every Healthable inside the trigger at
 * a fixed interval. Spikes enter the map three ways: Load rebuilds the current level's spikes from
 * the database, Spawn places one from a template with a side parameter, and Generate places a top
 * spike from the prefab library. Saved spikes register in the static instanceList, which SaveAll,
 * CheckSpikeParentMap and the placement checks read, while spikesPerCells records each cell's
 * spike type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using factoryFramework.database;

namespace NorbeLor.Spikes
{
    public class SpikesBehaviour : ICanBeInTemplate
    {
        /// <summary>
        /// Indexed by x and the absolute value of y; it must be allocated large enough for the map
        /// before any spike sets its type.
        /// </summary>
        public static SpikesType[,] spikesPerCells;
        DBDataSpike _data;
        /// <summary>
        /// Assigning data also applies its type through SetType, which updates the collider, the
        /// graphic and spikesPerCells.
        /// </summary>
        public DBDataSpike data
        {
            get { return _data; }
            set
            {
                _data = value;
                SetType(_data.type);
            }
        }
        private GuidForObject guidForObject;
        /// <summary>
        /// Fetched lazily from the same GameObject, then cached.
        /// </summary>
        public GuidForObject GuidForObject
        {
            get
            {
                if (guidForObject == null)
                {
                    guidForObject = GetComponent<GuidForObject>();
                }
                return guidForObject;
            }
        }

        public System.Guid ItemGUID { get { return GuidForObject.ItemGUID; } }
        public string ItemGUIDString { get { return GuidForObject.ItemGUIDString; } }

        /// <summary>
        /// When set, the spike stays out of instanceList, so SaveAll never stores it and the
        /// neighbour checks ignore it.
        /// </summary>
        public bool noSave;
        
        public BoxCollider2D bc;
        public Transform graphicObject;

        public SpikesType spikeType { get; set; }
        public static List<SpikesBehaviour> instanceList = new List<SpikesBehaviour>();
        /// <summary>
        /// Index-aligned with damageCoroutines: entry i is the coroutine hurting object i, and
        /// OnTriggerExit2D relies on this to stop the right one.
        /// </summary>
        List<Healthable> currentHealtheableObjects = new List<Healthable>();
        List<Coroutine> damageCoroutines = new List<Coroutine>();
        /// <summary>
        /// Seconds between hits and health removed per hit; see PlayerDamage.
        /// </summary>
        public float timeDamage = 2;
        public float damage = 5;

        void Start()
        {
            if (noSave)
                return;
            instanceList.Add(this);
        }

        void OnDestroy()
        {
            if (noSave)
                return;
            instanceList.Remove(this);
        }

        public static void SaveAll()
        {
            if (instanceList.Count <= 0)
                return;
            instanceList.ForEach(x => x.Save());
        }

        /// <summary>
        /// Deletes every registered spike exactly one unit below position; for example, position
        /// (3, -4) removes a spike at (3, -5).
        /// </summary>
        public static void CheckSpikeParentMap(Vector2 position)
        {
            foreach (SpikesBehaviour tempSpikeBehaviour in instanceList)
            {
                if (position - (Vector2)tempSpikeBehaviour.transform.position == Vector2.up)
                {
                    tempSpikeBehaviour.Delete();
                }
            }
        }

        /// <summary>
        /// Frees the pathfinding cell and at once moves the spike to x -20 so it leaves its cell.
        /// It then queues the record for deletion and destroys the object a second later, and
        /// OnDestroy drops it from instanceList.
        /// </summary>
        public void Delete()
        {
            Singleton<CellPathfind>.Instance.SetEmpty((int)transform.position.x, (int)transform.position.y);
            transform.position = Vector3.left * 20;
            Singleton<DBController>.Instance.AddToDeletableList(data);
            Invoke("DelayedDestroy", 1);
        }

        void DelayedDestroy()
        {
            Destroy(gameObject);
        }

        public void Save()
        {
            // Assigns _data directly rather than through the data setter, which would call SetType
            // with the new record's type.
            if (data == null)
            {
                _data = new DBDataSpike();
            }
            data.positionX = transform.position.x;
            data.positionY = transform.position.y;
            data.type = spikeType;
            Singleton<DBController>.Instance.AddObject(data, false);
        }

        public static void Load()
        {
            // Rebuilds only the current level's spikes; any exception ends the loop, so records
            // after a failing one are not created.
            foreach (DBDataSpike spikesData in Singleton<DBController>.Instance.GetObjects<DBDataSpike>(LevelController.currentLevel))
            {
                try
                {
                    GameObject spikeTemplate = Singleton<PrefabLibrary>.Instance.prefabList.Find(x => x.type == PrefabLibrary.PrefabType.spike).prefab;
                    GameObject tempSpike = GameObject.Instantiate(spikeTemplate, new Vector3(spikesData.positionX, spikesData.positionY, 0), Quaternion.identity);
                    // Marks the block as holding a spike; assigning data on the next line then
                    // turns the spike through SetType.
                    MapController.getBC(new Vector2(spikesData.positionX, spikesData.positionY)).ContainType = ContainObjectType.Spike;
                    tempSpike.GetComponent<SpikesBehaviour>().data = spikesData;
                    tempSpike.transform.SetParent(Singleton<Map>.Instance.transform);
                }
                catch (System.NullReferenceException ex)
                {
                    Debug.LogError(string.Format("Отсутствует префаб типа {0} в библиотеке ", PrefabLibrary.PrefabType.spike) + ex.Message);
                    return;
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Stores the type, records it in spikesPerCells and fits the trigger to a thin strip along
        /// one cell edge. For top, an offset of 0.43 with a height of 0.13 spans y from 0.365 to
        /// 0.495 above the cell centre; left and right mirror this on x. The graphic turns 0
        /// degrees for top, 90 for left, -90 for right and 180 otherwise.
        /// </summary>
        public void SetType(SpikesType spikesType)
        {
            spikeType = spikesType;
            spikesPerCells[(int)transform.position.x, Mathf.Abs((int)transform.position.y)] = spikesType;

            switch (spikeType)
            {
                case SpikesType.top:
                    bc.offset = new Vector2(0, 0.43f);
                    bc.size = new Vector2(1, 0.13f);
                    graphicObject.localEulerAngles = new Vector3(0, 0, 0);
                    break;
                case SpikesType.left:
                    bc.offset = new Vector2(-0.43f, 0);
                    bc.size = new Vector2(0.13f, 1);
                    graphicObject.localEulerAngles = new Vector3(0, 0, 90);
                    break;
                case SpikesType.right:
                    bc.offset = new Vector2(0.43f, 0);
                    bc.size = new Vector2(0.13f, 1);
                    graphicObject.localEulerAngles = new Vector3(0, 0, -90);
                    break;
                // Every type not listed above, down included, uses the bottom edge.
                default:
                    bc.offset = new Vector2(0, -0.43f);
                    bc.size = new Vector2(1, 0.13f);
                    graphicObject.localEulerAngles = new Vector3(0, 0, 180);
                    break;
            }
        }

        /// <summary>
        /// Template placement: the position pair in spawnParam picks the side. Placement is
        /// abandoned if the neighbouring block on that side is missing or empty, or if a registered
        /// spike sits in the neighbouring cell that is checked. Otherwise the cell is cleared with
        /// ExplodeZone, this object is cloned and turned to the side, and its block is marked as
        /// holding a spike.
        /// </summary>
        public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null)
        {
            SpikesType type = SpikesType.top;
            spikesPerCells[(int)posX, Mathf.Abs((int)posY)] = type;
            foreach (KeyValuePairSer spawnPair in spawnParam ?? new List<KeyValuePairSer>())
            {
                BlockController tempBc;
                // Keys other than position are ignored; if several position pairs appear, the last
                // one that passes sets the type.
                switch (spawnPair.key)
                {
                    case "position":
                        switch (spawnPair.value)
                        {
                            case "top":
                                tempBc = MapController.getBC(new Vector2(posX, posY + 1));
                                type = SpikesType.top;
                                if (tempBc == null || tempBc.IsEmpty || instanceList.Exists(x => (Vector2)x.transform.position == new Vector2(posX, posY - 1)))
                                    return;
                                break;
                            case "left":
                                tempBc = MapController.getBC(new Vector2(posX-1, posY));
                                type = SpikesType.left;
                                if (tempBc == null || tempBc.IsEmpty || instanceList.Exists(x => (Vector2)x.transform.position == new Vector2(posX + 1, posY)))
                                    return;
                                break;
                            case "right":
                                tempBc = MapController.getBC(new Vector2(posX + 1, posY));
                                type = SpikesType.right;
                                if (tempBc == null || tempBc.IsEmpty || instanceList.Exists(x => (Vector2)x.transform.position == new Vector2(posX - 1, posY)))
                                    return;
                                break;
                            // Any value other than top, left or right means down, which checks the
                            // block below.
                            default:
                                tempBc = MapController.getBC(new Vector2(posX, posY - 1));
                                type = SpikesType.down;
                                if (tempBc == null || tempBc.IsEmpty || instanceList.Exists(x => (Vector2)x.transform.position == new Vector2(posX, posY + 1)))
                                    return;
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            Singleton<MapController>.Instance.ExplodeZone(0, new Vector2(posX, posY), false, false, null, false, true, false, true);
            GameObject tempSpike = GameObject.Instantiate(gameObject);
            tempSpike.transform.position = new Vector3(posX, posY, 0);
            tempSpike.GetComponent<SpikesBehaviour>().SetType(type);
            MapController.getBC(new Vector2(posX, posY)).ContainType = ContainObjectType.Spike;
        }

        /// <summary>
        /// Places a top spike only when the block above exists and is not empty and no registered
        /// spike is directly above or below. A missing spike prefab surfaces as a
        /// NullReferenceException and is logged; other exceptions pass to the caller.
        /// </summary>
        public static void Generate(float posX, float posY)
        {
            try
            {
                BlockController tempBc = MapController.getBC(new Vector2(posX, posY + 1));
                if (tempBc == null || tempBc.IsEmpty || instanceList.Exists(x => (Vector2)x.transform.position == new Vector2(posX, posY - 1)) || instanceList.Exists(x => (Vector2)x.transform.position == new Vector2(posX, posY + 1)))
                    return;
                GameObject spikeTemplate = Singleton<PrefabLibrary>.Instance.prefabList.Find(x => x.type == PrefabLibrary.PrefabType.spike).prefab;
                GameObject tempSpike = GameObject.Instantiate(spikeTemplate, new Vector3(posX, posY, 0), Quaternion.identity);
                MapController.getBC(new Vector2(posX, posY)).ContainType = ContainObjectType.Spike;
                tempSpike.transform.SetParent(Singleton<Map>.Instance.transform);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.LogError(string.Format("Отсутствует префаб типа {0} в библиотеке ", PrefabLibrary.PrefabType.spike) + ex.Message);
            }
        }


        /// <summary>
        /// Stops damage for an object that leaves, removing it and its coroutine at the same index
        /// so the two lists stay aligned.
        /// </summary>
        void OnTriggerExit2D(Collider2D collision)
        {
            Healthable currentHealth = (Healthable)collision.gameObject.GetComponent(typeof(Healthable));
            if (currentHealth == null)
                return;
            if (!currentHealtheableObjects.Contains(currentHealth))
                return;
            
            int indexOfHealtheable = currentHealtheableObjects.IndexOf(currentHealth);
            currentHealtheableObjects.RemoveAt(indexOfHealtheable);
            StopCoroutine(damageCoroutines[indexOfHealtheable]);
            damageCoroutines.RemoveAt(indexOfHealtheable);
        }


        void OnTriggerEnter2D(Collider2D collision)
        {
            Healthable currentHealth = (Healthable)collision.gameObject.GetComponent(typeof(Healthable));
            if (currentHealth == null)
                return;
            // An object already inside does not get a second damage coroutine.
            if (currentHealtheableObjects.Contains(currentHealth))
                return;
            currentHealtheableObjects.Add(currentHealth);
            damageCoroutines.Add(StartCoroutine(PlayerDamage(currentHealth)));
        }

        /// <summary>
        /// Hits at once, then every timeDamage seconds of scaled time until stopped. With damage 5
        /// and timeDamage 2, staying 5 seconds gives hits at 0, 2 and 4 seconds, 15 health in
        /// total.
        /// </summary>
        IEnumerator PlayerDamage(Healthable healthable)
        {
            while (true)
            {
                healthable.AddHealth(-damage);
                yield return new WaitForSeconds(timeDamage);
            }
        }
    }
}
