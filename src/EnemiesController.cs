/*
 * Dormant in-cell enemies exist only as DBDataEnemy records in monstersInCells, matched to blocks
 * by rounded cell; awake enemies are behaviours in enemies. The OnLoad event empties every
 * collection, and InitByLocation then rebuilds them from the database for the current level.
 * Digging a block that holds a record turns the record into a live enemy through SpawnInCellEnemy.
 * An in-cell enemy that goes back to sleep returns through RegisterMonsterInCell, and its object
 * is parked in sleepingInCells for reuse. NewSave writes live enemies through their own Save;
 * killed enemies that have an OID are queued for deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExEvent;
using factoryFramework.database;
using NorbeLor.EnemyObject.Idol;
using NorbeLor.EnemyObject.Thicket;
using NorbeLor.Spikes;
using UnityEngine;

/// <summary>
/// Keeps the enemies of the location: dormant in-cell enemies as records on their blocks, awake
/// ones as objects. It wakes an in-cell enemy when its block is dug, tells the enemies about the
/// dog's moves, digging and death, and saves and loads them together with the level's hazards.
/// </summary>
public class EnemiesController : Singleton<EnemiesController>
{
    public GameObject inCellEnemyPrefab;
    public GameObject shellEnemyPrefab;
    public GameObject lineEnemyPrefab;
    public GameObject shooterEnemyPrefab;

    readonly List<DBDataEnemy> monstersInCells = new List<DBDataEnemy>();
    readonly Dictionary<DBDataEnemy, IncellEnemyBehaviour> sleepingInCells = new Dictionary<DBDataEnemy, IncellEnemyBehaviour>();
    readonly HashSet<DBDataEnemy> changedRecords = new HashSet<DBDataEnemy>();
    readonly List<AbstractEnemyBehaviour> enemies = new List<AbstractEnemyBehaviour>();

    public EnemiesController()
    {
        Singleton<EnemiesController>.Instance = this;
    }

    // A location starts loading: the previous location's enemies go.
    [ExEventHandler(typeof(ApplicationEvents.OnLoad))]
    public void Clear(ApplicationEvents.OnLoad e)
    {
        // Iterates a copy, so removals made while the loop runs do not break the enumeration.
        foreach (var enemy in enemies.ToList())
        {
            if (enemy != null)
                enemy.Destroy();
        }
        // Parked sleepers are not in enemies, so their objects are destroyed here separately.
        foreach (var enemy in sleepingInCells.Values)
        {
            if (enemy != null)
                Destroy(enemy.gameObject);
        }
        enemies.Clear();
        monstersInCells.Clear();
        sleepingInCells.Clear();
        // changedRecords is cleared as well, so the next NewSave does not write records of the old
        // location.
        changedRecords.Clear();
    }

    // The map is there: the saved enemies and hazards come back on it.
    [ExEventHandler(typeof(ApplicationEvents.InitByLocation))]
    public void InitByLocation(ApplicationEvents.InitByLocation e)
    {
        foreach (var data in Singleton<DBController>.Instance.GetObjects<DBDataEnemy>(LevelController.currentLevel).ToList())
        {
            // A record whose OID is already held, asleep or awake, is not built twice.
            if (IsKnown(data))
                continue;

            switch (data.Type)
            {
                case EnemiesTypes.INCELLDIACTIVE:
                    // An in-cell enemy saved asleep stays a record until its block is dug; any
                    // other saved state gets an object at the saved position, and Load restores
                    // it.
                    if (data.state == EnemyState.Sleep)
                    {
                        monstersInCells.Add(data);
                    }
                    else
                    {
                        var enemy = CreateInCellEnemy(new Vector2(data.PositionX, data.PositionY));
                        enemy.data = data;
                        enemies.Add(enemy);
                        enemy.Load(data);
                    }
                    break;
                case EnemiesTypes.SHELL:
                    SpawnShellEnemy(new Vector2(data.StartPositionX, data.StartPositionY), new Vector2(data.PositionX, data.PositionY), data.state, data, true);
                    break;
                case EnemiesTypes.LINE:
                    // A line enemy's hollow length is kept in FloatValue and cut back to whole
                    // cells here.
                    SpawnLineEnemy((int)data.FloatValue, new Vector2(data.PositionX, data.PositionY), data);
                    break;
                case EnemiesTypes.SHOOTER:
                    SpawnShooterEnemy(new Vector2(data.PositionX, data.PositionY), data);
                    break;
            }
        }

        // The spike grid is one larger than the map in each direction, so indices up to MAP_WIDTH
        // and MAP_HEIGTH fit; it is created only once and then kept.
        if (SpikesBehaviour.spikesPerCells == null)
            SpikesBehaviour.spikesPerCells = new SpikesType[MapController.MAP_WIDTH + 1, MapController.MAP_HEIGTH + 1];

        ThicketBehaviour.Load();
        SpikesBehaviour.Load();
        IdolBehaviour.Load();
        NorbeLor.EnemyObject.MoveBlock.MoveBlock.Load();
    }

    bool IsKnown(DBDataEnemy data)
    {
        // A negative OID cannot identify a record, so such a record never counts as known.
        if (data.OID < 0)
            return false;
        return monstersInCells.Any(d => d.OID == data.OID) || enemies.Any(en => en != null && en.data != null && en.data.OID == data.OID);
    }

    static bool SameCell(Vector2 a, Vector2 b)
    {
        // x is compared as it is, y by absolute value. For example, (2.4, -3.6) and (2, 4) match,
        // because both give x = 2 and |y| = 4.
        return Mathf.RoundToInt(a.x) == Mathf.RoundToInt(b.x) && Mathf.RoundToInt(Mathf.Abs(a.y)) == Mathf.RoundToInt(Mathf.Abs(b.y));
    }

    DBDataEnemy GetCellRecord(Vector2 pos)
    {
        // Returns the first record in the cell; RegisterMonsterInCell keeps a cell from holding
        // two.
        return monstersInCells.FirstOrDefault(d => SameCell(new Vector2(d.PositionX, d.PositionY), pos));
    }

    static GameObject Create(GameObject prefab, Vector2 pos)
    {
        GameObject o = Instantiate(prefab, new Vector3(pos.x, pos.y, 0), Quaternion.identity);
        // Spawned enemies are parented to the map.
        o.transform.SetParent(Map.Instance.transform);
        o.SetActive(true);
        return o;
    }

    IncellEnemyBehaviour CreateInCellEnemy(Vector2 pos)
    {
        return Create(inCellEnemyPrefab, pos).GetComponent<IncellEnemyBehaviour>();
    }

    /// <summary>
    /// Puts a dormant in-cell enemy on a block; an enemy going back to sleep passes itself and
    /// keeps its object and its saved record.
    /// </summary>
    public void RegisterMonsterInCell(DBDataEnemy data, IncellEnemyBehaviour enemy = null)
    {
        // When the sleeping enemy already has a record, that record is kept with its OID, and only
        // the type and position are copied from data.
        var record = data;
        if (enemy != null)
        {
            enemies.Remove(enemy);
            if (enemy.data != null)
            {
                record = enemy.data;
                record.Type = data.Type;
                record.PositionX = data.PositionX;
                record.PositionY = data.PositionY;
            }
        }
        // The record is set to Sleep before the cell check, whether it is then kept or dropped.
        record.state = EnemyState.Sleep;

        // A cell holds one dormant enemy. A second one is dropped: its object is destroyed and, if
        // it has an OID, its record is queued for deletion.
        if (GetCellRecord(new Vector2(record.PositionX, record.PositionY)) != null)
        {
            if (enemy != null)
                Destroy(enemy.gameObject);
            if (record.OID >= 0)
                Singleton<DBController>.Instance.AddToDeletableList(record);
            return;
        }

        monstersInCells.Add(record);
        // Marking the record as changed makes the next NewSave write it even when the save is not
        // full.
        changedRecords.Add(record);
        if (enemy != null)
            sleepingInCells[record] = enemy;
    }

    public bool IsEnemyBlock(Vector2 pos)
    {
        return GetCellRecord(pos) != null;
    }

    /// <summary>
    /// Wakes the in-cell enemy of a dug block into the given state.
    /// </summary>
    public void SpawnInCellEnemy(Vector2 pos, EnemyState state)
    {
        var record = GetCellRecord(pos);
        if (record == null)
            return;
        // Removing the record at once means IsEnemyBlock no longer reports this block.
        monstersInCells.Remove(record);

        IncellEnemyBehaviour enemy;
        // A parked object is reused at the dug block's position; otherwise a new object is made,
        // and any entry whose object was destroyed is dropped.
        if (sleepingInCells.TryGetValue(record, out enemy) && enemy != null)
        {
            sleepingInCells.Remove(record);
            enemy.transform.position = pos;
            enemy.gameObject.SetActive(true);
        }
        else
        {
            sleepingInCells.Remove(record);
            enemy = CreateInCellEnemy(pos);
        }

        enemy.data = record;
        enemies.Add(enemy);
        // The state is reset to Sleep before WakeUp and then forced to the requested state, so a
        // reused object does not keep an older state.
        enemy.state = EnemyState.Sleep;
        enemy.WakeUp();
        enemy.SetStateForce(state);
    }

    /// <summary>
    /// Places a shell at shellPos with its enemy at enemyPos; a loaded enemy that was awake comes
    /// back chasing (or retreating when the dog cannot be chased).
    /// </summary>
    public ShellEnemyBehaviour SpawnShellEnemy(Vector2 shellPos, Vector2 enemyPos, EnemyState state, DBDataEnemy data, bool load)
    {
        var enemy = Create(shellEnemyPrefab, shellPos).GetComponentInChildren<ShellEnemyBehaviour>();
        var shellAnimator = enemy.animator as ShellEnemyAnimator;
        // The shell graphic is moved to shellPos only when the animator is a ShellEnemyAnimator;
        // the enemy itself is placed at enemyPos.
        if (shellAnimator != null && shellAnimator.shellAnimation != null)
            shellAnimator.shellAnimation.transform.position = new Vector3(shellPos.x, shellPos.y, shellAnimator.shellAnimation.transform.position.z);
        enemy.transform.position = new Vector3(enemyPos.x, enemyPos.y, enemy.transform.position.z);

        data.Type = EnemiesTypes.SHELL;
        // The shell position is stored as the record's start position, which InitByLocation reads
        // back as shellPos.
        data.StartPositionX = shellPos.x;
        data.StartPositionY = shellPos.y;
        enemy.data = data;
        enemies.Add(enemy);

        // New shells, and loaded shells saved as Sleep or GoToSleep, start asleep.
        if (!load || state == EnemyState.Sleep || state == EnemyState.GoToSleep)
        {
            enemy.SetStateForce(EnemyState.Sleep);
            enemy.animator.PlaySleepAnim();
        }
        else
        {
            // A loaded awake shell starts as Follow with its idle animation. It is then forced to
            // Follow if the dog is alive and not sleeping, and to GoOut otherwise.
            bool canChase = Singleton<DeathContoller>.Instance.IsAlive && !Singleton<SleepController>.Instance.IsSleeping;
            enemy.state = EnemyState.Follow;
            enemy.animator.PlayIdle(enemy.isFlying());
            enemy.SetStateForce(canChase ? EnemyState.Follow : EnemyState.GoOut);
        }
        return enemy;
    }

    /// <summary>
    /// A template's enemy: its hollow is "size" cells (one by default) rightwards from the cell; a line enemy patrols
    /// it, a shooter stands at its left end.
    /// </summary>
    public void SpawnEnemy(AbstractEnemyBehaviour template, Vector2 cell, List<KeyValuePairSer> spawnParam)
    {
        var sizeParam = spawnParam == null ? null : spawnParam.FirstOrDefault(p => p.key == "size");
        // int.Parse throws on a value that is not a number. With size 3 at cell (5, -2), the
        // blocks at x = 5, 6 and 7 are exploded to make the hollow.
        int size = sizeParam != null ? int.Parse(sizeParam.value) : 1;
        for (int x = 0; x < size; x++)
            Singleton<MapController>.Instance.ExplodeZone(0, cell + new Vector2(x, 0), false, false, null, false, false, false, true);

        // Any template that is not a LineEnemyBehaviour gets a shooter.
        if (template is LineEnemyBehaviour)
            SpawnLineEnemy(size, cell, new DBDataEnemy());
        else
            SpawnShooterEnemy(cell, new DBDataEnemy());
    }

    void SpawnLineEnemy(int size, Vector2 start, DBDataEnemy data)
    {
        var line = Create(lineEnemyPrefab, start).GetComponent<LineOfLineEnemy>();
        data.Type = EnemiesTypes.LINE;
        line.Init(size, start, data);
        line.enemy.data = data;
        enemies.Add(line.enemy);
        // A line enemy is woken as soon as it is spawned.
        line.enemy.WakeUp();
    }

    void SpawnShooterEnemy(Vector2 cell, DBDataEnemy data)
    {
        var enemy = Create(shooterEnemyPrefab, cell).GetComponent<StayShooterEnemyBehaviour>();
        data.Type = EnemiesTypes.SHOOTER;
        enemy.data = data;
        // A shooter is added to the list but not woken.
        enemies.Add(enemy);
    }

    public void OnKillEnemy(AbstractEnemyBehaviour enemy)
    {
        enemies.Remove(enemy);
        // Only records with an OID are queued for deletion; a record without one is simply
        // dropped.
        if (enemy.data != null && enemy.data.OID >= 0)
            Singleton<DBController>.Instance.AddToDeletableList(enemy.data);
        enemy.Destroy();
    }

    /// <summary>
    /// True when the block may not be dug now: for the dog, an enemy is in it or digging it; for
    /// an enemy, the dog or another enemy is digging it.
    /// </summary>
    public bool IsBlockDigable(Vector2 pos, bool byDog = true)
    {
        foreach (var enemy in enemies)
        {
            if (enemy == null || !enemy.gameObject.activeInHierarchy)
                continue;
            var shell = enemy as ShellEnemyBehaviour;
            // A shell that is digging a block blocks that cell both for the dog and for other
            // enemies.
            if (shell != null && shell.state == EnemyState.Dig && shell._digObject != null && SameCell(shell._digObject.Position, pos))
                return true;
            // For the dog, any enemy that is not asleep and stands in the cell blocks it.
            if (byDog && enemy.state != EnemyState.Sleep && SameCell(enemy.transform.position, pos))
                return true;
        }

        if (!byDog && DogBehaviour.instance != null)
        {
            var dog = DogBehaviour.instance;
            // A wantedBlock equal to Vector2.zero counts as no wanted block, so cell (0, 0) is
            // never reserved this way.
            if (dog.wantedBlock != Vector2.zero && SameCell(dog.wantedBlock, pos))
                return true;
            if (dog._digObject != null && SameCell(dog._digObject.Position, pos))
                return true;
        }
        return false;
    }

    public void OnChangeDogCell()
    {
        // Only shells recompute their path when the dog changes cell.
        foreach (var enemy in enemies.OfType<ShellEnemyBehaviour>().ToList())
        {
            if (enemy != null && enemy.gameObject.activeInHierarchy)
                enemy.UpdatePath();
        }
    }

    public void OnDogStartDig(Vector2 pos)
    {
        foreach (var enemy in enemies.OfType<IncellEnemyBehaviour>().ToList())
        {
            if (enemy == null || !enemy.gameObject.activeInHierarchy)
                continue;
            // Each call is guarded, so one enemy's exception is logged and the remaining enemies
            // are still told about the dig.
            try
            {
                enemy.OnDogDigCell(pos);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// A biting enemy lets go of the dead dog and retreats.
    /// </summary>
    public void OnDogDeath()
    {
        foreach (var enemy in enemies.ToList())
        {
            // Only enemies in the Bite state are switched; all others keep their state.
            if (enemy != null && enemy.state == EnemyState.Bite)
                enemy.SetStateForce(EnemyState.GoOut);
        }
    }

    public void NewSave(bool full)
    {
        foreach (var enemy in enemies.ToList())
        {
            // Destroyed Unity objects compare equal to null, so they are pruned here instead of
            // being saved.
            if (enemy == null)
            {
                enemies.Remove(enemy);
                continue;
            }
            enemy.Save(full);
        }

        foreach (var record in monstersInCells)
        {
            // A dormant record is written on a full save, when it has no OID yet, or when it has
            // changed since the last save.
            if (full || record.OID < 0 || changedRecords.Contains(record))
                Singleton<DBController>.Instance.AddObject<DBDataEnemy>(record);
        }
        changedRecords.Clear();
    }
}
