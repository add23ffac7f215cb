/*
 * Keeps every live thicket block in a shared static list so that level-wide operations can reach
 * all of them. Load rebuilds blocks from the stored records of the current level and gives each
 * block its record. Save writes each block's position back into that record. A blast finds the
 * blocks whose rounded position matches a cell and removes them. CorrectDestroy queues the block's
 * record for deletion, plays an optional sound, spawns dust and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace NorbeLor.EnemyObject.Thicket
{
	public class ThicketBehaviour: ICanBeInTemplate
	{
		private DBDataThicket _data;

		public GameObject DropDustAnimation;
        public AudioDistanceSource audioSource;
		private GuidForObject guidForObject;

        public SpriteRenderer graphicRenderer;

		/// <summary>
		/// Instances add themselves in Start and remove themselves in OnDestroy, so the list holds
		/// only blocks that have started and are not yet destroyed.
		/// </summary>
		public static List<ThicketBehaviour> elementList = new List<ThicketBehaviour>();
		public DBDataThicket data 
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public GuidForObject GuidForObject {
			get {
				// Fetches the GuidForObject component on first access and caches it.
				if (guidForObject == null) {
					guidForObject = GetComponent<GuidForObject>();
				}
				return guidForObject;
			}
		}

		public Guid ItemGUID {
			get {
				return GuidForObject.ItemGUID;
			}
		}

		public string ItemGUIDString {
			get {
				return GuidForObject.ItemGUIDString;
			}
		}

		void Start()
        {
            // A block joins the list only once Start runs, not when it is instantiated.
            elementList.Add(this);

            graphicRenderer.sprite = MapController.CurrentGraphicPack.Thicket;
            audioSource = this.GetComponent<AudioDistanceSource>();;

        }


        void OnDestroy()
        {
            elementList.Remove(this);
        }

		public static void SaveAll()
        {
            if (elementList.Count<=0)
                return;
			
            elementList.ForEach(x => x.Save());
        }

        static public void Load()
		{
			// Clearing first drops the previous level's entries before the new blocks are created.
			elementList.Clear();

            try
            {
                GameObject prefab = PrefabLibrary.Instance.prefabList.Find(x => x.type == PrefabLibrary.PrefabType.thicket).prefab;

                List<DBDataThicket> list = DBController.Instance.GetObjects<DBDataThicket>(LevelController.currentLevel);
                foreach (DBDataThicket data in list)
                {
                    GameObject newObj = GameObject.Instantiate(prefab, new Vector3(data.positionX, data.positionY, 0), Quaternion.identity) as GameObject;
                    var thicket = newObj.GetComponent<ThicketBehaviour>();
                    // Keeping the loaded record means Save updates that record rather than
                    // creating a new one.
                    thicket.data = data;
					newObj.transform.SetParent (Map.Instance.transform);
                }
            }
			catch (Exception exception)
			{
				Console.WriteLine (exception);
			}
        }

        public static void Generate(float posX, float posY)
        {
            GameObject prefab = PrefabLibrary.Instance.prefabList.Find(x => x.type == PrefabLibrary.PrefabType.thicket).prefab;

            GameObject newObj = GameObject.Instantiate(prefab, new Vector3(posX, posY, 0), Quaternion.identity) as GameObject;
			newObj.transform.SetParent (Map.Instance.transform);
        }

        public static bool ExistsPosition(Vector3 position)
            {
                // Uses Unity's Vector3 equality, which allows only a tiny float tolerance, so the
                // position must match almost exactly.
                for(int i=0;i<elementList.Count;i++)
                    if (elementList[i].transform.position == position)
                        return true;
		    return false;
            }

        public static void TNTDestroy(Vector2 tntDestroyPosition)
        {
            foreach(var v in elementList)
			{
                // Rounds the block's x and y to the nearest integers and compares them with the
                // blast cell; for example, a block at (3.4, -2.6) matches the cell (3, -3).
                if (Mathf.RoundToInt(v.transform.position.x) == tntDestroyPosition.x)
                    if (Mathf.RoundToInt(v.transform.position.y) == tntDestroyPosition.y)
                        v.CorrectDestroy(false);
			}
        }

		/// <summary>
		/// Passing false skips the rock-fall sound, and TNTDestroy always passes false.
		/// </summary>
		public void CorrectDestroy(bool isSound=true)
        {
            
            MapController.Instance.ExplodeZone(0, transform.position);
			DBController.Instance.AddToDeletableList(_data);
            
            if (isSound)
                audioSource.StartPlay(SoundsController.instance.GetSoundClip(AudioTypes.ROCK_FALL));

            GameObject particle = GameObject.Instantiate(DropDustAnimation, transform.position, DropDustAnimation.transform.rotation) as GameObject;
            // Turning the new dust object off and on again re-runs its enable logic.
            particle.SetActive(false);
            particle.SetActive(true);

            Destroy(gameObject);
        }

        public void Save()
        {
            // Blocks made by Generate or Spawn have no record until their first save.
            if (_data == null)
                _data = new DBDataThicket();

            _data.positionX = transform.position.x;
            _data.positionY = transform.position.y;

            DBController.Instance.AddObject(_data);
        }

        public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null)
        {
            // Clears the zone at the spawn point without destroying map objects.
            MapController.Instance.ExplodeZone(0, new Vector2(posX, posY), false, destroyMapObjects:false);

            var prefab = PrefabLibrary.Instance.prefabList.Find(x => x.type == PrefabLibrary.PrefabType.thicket).prefab;
            // Spawns a copy of this object at the requested position.
            var instance = Instantiate(gameObject, new Vector3(posX, posY, 0), Quaternion.identity) as GameObject;
            instance.transform.SetParent (Map.Instance.transform);
        }
	}
}
