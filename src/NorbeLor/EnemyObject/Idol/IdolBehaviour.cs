/*
 * Base behaviour for stationary idol enemies that call Shoot on a fixed interval while a player is
 * inside the playerChecker trigger. The idols also persist their position, type and orientation.
 * Each started instance registers in instanceList, and SaveAll writes every registered idol
 * through Save. Load reads the current level's DBDataIdol records, instantiates the matching
 * prefab from PrefabLibrary and assigns the record, which reapplies the body rotation and
 * mirroring. Generate and Spawn create new idols from a position, picking a random side or reading
 * key/value parameters. Subclasses supply the actual attack by overriding Shoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using factoryFramework.database;

namespace NorbeLor.EnemyObject.Idol
{
    public abstract class IdolBehaviour : ICanBeInTemplate
    {
        public TriggerHelper playerChecker;
        /// <summary>
        /// Seconds between consecutive Shoot calls, and the cooldown carried across the player
        /// leaving and re-entering.
        /// </summary>
        public float timeWait = 10;
        public static List<IdolBehaviour> instanceList = new List<IdolBehaviour>();
        public IdolType idolType;

        /// <summary>
        /// Time.time of the last shot. It is reset on every enable so the first entry does not
        /// wait.
        /// </summary>
        public float _lastTimeShoot;
        protected DBDataIdol _data;
        private GuidForObject guidForObject;
        /// <summary>
        /// Body rotation state. It starts as down, which matches the zero rotation applied in
        /// SetGraphicPosition.
        /// </summary>
        protected GraphicVector _graphicBody = GraphicVector.down;
        public GameObject body;
        /// <summary>
        /// Mirroring state, always normalised to left or right by SetGraphicSide once that has run.
        /// </summary>
        protected GraphicVector _sideBody;
        private bool _isActive;
        private Coroutine _shootCoroutine;

        public DBDataIdol data
        {
            get
            {
                return _data;
            }
            set
            {
                // The incoming record is dereferenced immediately, so assigning null throws. A
                // valid record restores the type and reapplies both rotation and mirroring.
                _data = value;
                idolType = _data.type;
                SetGraphicPosition(_data.graphicBody);
                SetGraphicSide(_data.sideBody);
            }
        }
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

        private void Start()
        {
            instanceList.Add(this);
        }
        public void SetRandomSide()
        {
            // Only idols without a loaded record get a random side, with a 50/50 split between
            // left and right. Loaded idols keep their saved side.
            if (_data==null)
                SetGraphicSide(Random.value <= 0.5f ? GraphicVector.left : GraphicVector.right);
        }

        private void OnDestroy()
        {
            instanceList.Remove(this);

        }


        protected virtual void OnEnable()
        {
            // Example: with timeWait 10, enabling sets _lastTimeShoot to -10. A player entering at
            // Time.time 3 waits max(0, 10 - (3 + 10)) = 0 seconds.
            _lastTimeShoot = -timeWait;
            _isActive = true;

            // Subscribed with += and removed in OnDisable, so repeated enable and disable cycles
            // do not stack handlers.
            playerChecker.OnEnter += PlayerCheckerEnter;
            playerChecker.OnExit += PlayerCheckerExit;
        }
        private void OnDisable()
        {
            _isActive = false;
            // Stopping here ends any wait or loop in progress; _isActive alone would only stop it
            // after the next wait.
            if (_shootCoroutine != null)
                StopCoroutine(_shootCoroutine);

            playerChecker.OnEnter -= PlayerCheckerEnter;
            playerChecker.OnExit -= PlayerCheckerExit;
        }

        void PlayerCheckerEnter(Collider2D collision)
        {
            var player = collision.gameObject.GetComponent<PlayerController>();
            if (player != null)
            {
                // Stops any running loop before starting a new one, so re-entry never runs two
                // shooting loops at once.
                if (_shootCoroutine != null)
                    StopCoroutine(_shootCoroutine);

                _shootCoroutine = StartCoroutine(ShootProcess());
            }
        }
        void PlayerCheckerExit(Collider2D collision)
        {
            var player = collision.gameObject.GetComponent<PlayerController>();
            if (player != null)
            {
                // Leaving stops shooting, but _lastTimeShoot is kept, so re-entering still waits
                // out the remaining cooldown.
                if (_shootCoroutine != null)
                    StopCoroutine(_shootCoroutine);
            }
        }

        public virtual void Destroy()
        {
            // The database record is queued for deletion first. The GameObject is destroyed at the
            // end of the frame.
            DBController.Instance.AddToDeletableList(_data);
            StartCoroutine(DestroyCor());
        }
        protected IEnumerator DestroyCor()
        {
            yield return new WaitForEndOfFrame();
            instanceList.Remove(this);
            Destroy(gameObject);
        }

        IEnumerator ShootProcess()
        {
            // Waits only the part of the cooldown not yet spent. Example: timeWait 10, last shot
            // at 20 and re-entry at 25 gives a 5-second wait.
            yield return new WaitForSeconds(Mathf.Max(0, timeWait - (Time.time - _lastTimeShoot)));

            while (_isActive)
            {
                Shoot();

                // Recorded after Shoot so the cooldown runs from the moment of the shot.
                _lastTimeShoot = Time.time;

                yield return new WaitForSeconds(timeWait);
            }
        }

        public static void SaveAll()
        {
            // Empty registry returns without touching the database.
            if (instanceList.Count <= 0)
                return;

            instanceList.ForEach(x => x.Save());
        }

        /// <summary>
        /// Saves unconditionally; there is no isSave-style gate. A record is created on first save
        /// and then reused. Position comes from this transform, and orientation from the current
        /// state fields.
        /// </summary>
        public void Save()
        {
            if (_data == null)
            {
                _data = new DBDataIdol();
            }

            _data.positionX = transform.position.x;
            _data.positionY = transform.position.y;
            _data.type = idolType;
            _data.graphicBody = _graphicBody;
            _data.sideBody = _sideBody;

            DBController.Instance.AddObject(_data, false);
        }

        public static void Load()
        {
            // Only records belonging to LevelController.currentLevel are loaded.
            List<DBDataIdol> storageData = DBController.Instance.GetObjects<DBDataIdol>(LevelController.currentLevel);
            foreach (DBDataIdol data in storageData)
            {
                try
                {
                    switch (data.type)
                    {
                        case IdolType.poisoner:
                            {
                                GameObject pref = PrefabLibrary.Instance.prefabList
                                    .Find(x => x.type == PrefabLibrary.PrefabType.idolPoisoner).prefab;
                                GameObject temp = Instantiate(pref
                                    , new Vector3(data.positionX, data.positionY), Quaternion.identity);
                                // Activated before the record is assigned, so OnEnable runs first
                                // and the record's orientation is then applied by the data setter.
                                temp.SetActive(true);
                                temp.GetComponent<IdolBehaviour>().data = data;
                                // Loaded idols are placed under the map's transform.
                                temp.transform.SetParent(Map.Instance.transform);
                                break;
                            }
                        case IdolType.turret:
                            {
                                GameObject pref = PrefabLibrary.Instance.prefabList
                                    .Find(x => x.type == PrefabLibrary.PrefabType.idolTurret).prefab;
                                GameObject temp = Instantiate(pref
                                    , new Vector3(data.positionX, data.positionY), Quaternion.identity);
                                temp.SetActive(true);
                                temp.GetComponent<IdolBehaviour>().data = data;
                                temp.transform.SetParent(Map.Instance.transform);
                                break;
                            }
                        case IdolType.splitter:
                            {
                                GameObject pref = PrefabLibrary.Instance.prefabList
                                    .Find(x => x.type == PrefabLibrary.PrefabType.idolSplitter).prefab;
                                GameObject temp = Instantiate(pref
                                    , new Vector3(data.positionX, data.positionY), Quaternion.identity);
                                temp.SetActive(true);
                                temp.GetComponent<IdolBehaviour>().data = data;
                                temp.transform.SetParent(Map.Instance.transform);
                                break;
                            }
                        // Record types without a case are skipped silently.
                        default:
                            break;
                    }
                }
                catch (System.NullReferenceException ex)//если префаб не найден в библиотеке
                {
                    Debug.LogError(string.Format("Отсутствует префаб типа {0} в библиотеке ", data.type) + ex.Message);
                    // Returning here abandons every remaining record after the first failure, not
                    // just the failing one.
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
        /// Places one new idol of the given type at a point. The new idol has no record, so
        /// SetRandomSide picks its side. The clone is not activated here and keeps the prefab's
        /// active state.
        /// </summary>
        public static void Generate(float posX, float posY, IdolType idolType)
        {
            try
            {
                switch (idolType)
                {
                    case IdolType.poisoner:
                        {
                            GameObject pref = PrefabLibrary.Instance.prefabList
                                .Find(x => x.type == PrefabLibrary.PrefabType.idolPoisoner).prefab;
                            GameObject temp = Instantiate(pref
                                , new Vector3(posX, posY), Quaternion.identity);
                            temp.transform.SetParent(Map.Instance.transform);
                            temp.GetComponent<IdolBehaviour>().SetRandomSide();
                            break;
                        }
                    case IdolType.turret:
                        {
                            GameObject pref = PrefabLibrary.Instance.prefabList
                                .Find(x => x.type == PrefabLibrary.PrefabType.idolTurret).prefab;
                            GameObject temp = Instantiate(pref
                                , new Vector3(posX, posY), Quaternion.identity);
                            temp.transform.SetParent(Map.Instance.transform);
                            temp.GetComponent<IdolBehaviour>().SetRandomSide();
                            break;
                        }
                    case IdolType.splitter:
                        {
                            GameObject pref = PrefabLibrary.Instance.prefabList
                                .Find(x => x.type == PrefabLibrary.PrefabType.idolSplitter).prefab;
                            GameObject temp = Instantiate(pref
                                , new Vector3(posX, posY), Quaternion.identity);
                            temp.transform.SetParent(Map.Instance.transform);
                            temp.GetComponent<IdolBehaviour>().SetRandomSide();
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (System.NullReferenceException ex)//если префаб не найден в библиотеке
            {
                Debug.LogError(string.Format("Отсутствует префаб типа {0} в библиотеке ", idolType) + ex.Message);
            }
            catch (System.Exception ex)
            {
                // Failures are logged only; nothing is rethrown to the caller.
                Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Clones this idol as a template, clears the map zone at the spawn point first, then
        /// applies the template's key/value parameters.
        /// </summary>
        public override void Spawn(float posX, float posY, List<KeyValuePairSer> spawnParam = null)
        {
            MapController.Instance.ExplodeZone(0, new Vector2(posX, posY));
            GameObject temp = Instantiate(this.gameObject, new Vector3(posX, posY), Quaternion.identity);
            temp.SetActive(true);
            temp.GetComponent<IdolBehaviour>().SetParam(spawnParam);
        }
        /// <summary>
        /// Recognised keys are "position" and "side"; other keys are ignored and a null list
        /// changes nothing. An unrecognised position value falls back to down, and any side other
        /// than "left" becomes right. Later entries override earlier ones with the same key.
        /// </summary>
        public virtual void SetParam(List<KeyValuePairSer> spawnParam)
        {
            if (spawnParam == null)
                return;
            foreach (var param in spawnParam)
            {
                switch (param.key)
                {
                    case "position":
                        {
                            switch (param.value)
                            {
                                case "top":
                                    SetGraphicPosition(GraphicVector.up);
                                    break;
                                case "left":
                                    SetGraphicPosition(GraphicVector.left);
                                    break;
                                case "right":
                                    SetGraphicPosition(GraphicVector.right);
                                    break;
                                case "down":
                                    SetGraphicPosition(GraphicVector.down);
                                    break;
                                default:
                                    SetGraphicPosition(GraphicVector.down);
                                    break;
                            }
                            break;
                        }
                    case "side":
                        {
                            switch (param.value)
                            {
                                case "left":
                                    SetGraphicSide(GraphicVector.left);
                                    break;
                                default:
                                    SetGraphicSide(GraphicVector.right);
                                    break;
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        private void SetGraphicPosition(GraphicVector position)
        {
            // Stored before rotating, so Save persists whatever value was passed, even one that
            // falls to the default rotation.
            _graphicBody = position;
            switch (position)
            {
                case GraphicVector.up:
                    // Rotations about z: up 180, left -90, right 90, down 0 degrees.
                    body.transform.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                case GraphicVector.left:
                    body.transform.localEulerAngles = new Vector3(0, 0, -90);
                    break;
                case GraphicVector.right:
                    body.transform.localEulerAngles = new Vector3(0, 0, 90);
                    break;
                case GraphicVector.down:
                    body.transform.localEulerAngles = new Vector3(0, 0, 0);
                    break;
                default:
                    body.transform.localEulerAngles = new Vector3(0, 0, 0);
                    break;
            }
        }
        private void SetGraphicSide(GraphicVector side)
        {
            switch (side)
            {
                case GraphicVector.left:
                    _sideBody = GraphicVector.left;
                    // Left keeps the natural scale; every other value mirrors the body on x with
                    // scale -1.
                    body.transform.localScale = new Vector3(1, 1, 1);
                    break;
                default:
                    _sideBody = GraphicVector.right;
                    body.transform.localScale = new Vector3(-1, 1, 1);
                    break;
            }
        }

        /// <summary>
        /// Empty by default; each idol type overrides it with its attack.
        /// </summary>
        protected virtual void Shoot()
        { }
    }
}
