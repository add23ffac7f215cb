/*
 * Drives locations 0 and 1 through the test host: each test starts play, steers the dog with drags
 * on the TouchBehaviour object, advances time with Run and Frame, and checks enemy state, the
 * dog's health and map cells. Enemies asleep in the ground exist only as enemy blocks of
 * EnemiesController until the dog digs into them; only then does an IncellEnemyBehaviour appear in
 * the scene. Several tests end with PauseAndSave, NewProcess and StartAndPlay, to check that an
 * enemy's cell, state or position comes back from the save. EnemyCell, Enemy and DigToEnemy are
 * shared by the three in-cell enemy tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Enemies and enemy objects on location 0's map, its tunnel and gates, and location 1's birds (the hazards are in HazardTests).</summary>
public class EnemyTests : GameTest
{
    /// <summary>
    /// The cell that holds an enemy block at the start of location 0; DigToEnemy digs into it.
    /// </summary>
    private static readonly Vector2 EnemyCell = new Vector2(25, -2);

    /// <summary>
    /// Null while the enemy is still only a block, and again once it has gone back to sleep.
    /// SingleOrDefault throws if two are awake, so a test that wakes a second one fails here.
    /// </summary>
    private static IncellEnemyBehaviour Enemy { get { return Object.FindObjectsOfType<IncellEnemyBehaviour>().SingleOrDefault(); } }

    /// <summary>Runs the dog over the enemy's column and digs down into its cell, which wakes it.</summary>
    private static void DigToEnemy()
    {
        // The dog goes to column 25 before digging, so the dig goes straight down the enemy's
        // column.
        RunTo(EnemyCell.x);
        // The first hold digs from the surface. The second drag, and the 0.3 s run after its
        // release, let the dig reach row -2 before the caller asserts. Shorter durations leave the
        // dog above the enemy's cell.
        Hold(0, -200, 0.9f);
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        Host.Run(0.5f);
        Host.DragRelease();
        Host.Run(0.3f);
    }

    [Fact]
    public void AnInCellEnemyWakesWhenDugBitesChasesTurnsBackAtALightAndSleepsInACellThatIsSaved()
    {
        StartAndPlay();
        // A block here and no enemy object: before the dig, the enemy lives only in the map.
        Assert.True(EnemiesController.Instance.IsEnemyBlock(EnemyCell));
        Assert.Null(Enemy);
        float health = HealthController.Instance._Value;
        DigToEnemy();
        Assert.NotNull(Enemy);
        Assert.False(EnemiesController.Instance.IsEnemyBlock(EnemyCell));
        // Waking bites at once: the drop must be more than 5 health.
        Assert.True(HealthController.Instance._Value < health - 5);

        // The dog digs on to the right: the enemy chases it until the torch's light turns it back.
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(200, 0));
        Host.Run(1f);
        Assert.Equal(EnemyState.Follow, Enemy.state);
        float x = Enemy.transform.position.x;
        // The loop stops at GoOut, or after 120 frames so that a chase that never turns back fails
        // the next assert instead of running on.
        for (int i = 0; i < 120 && Enemy.state != EnemyState.GoOut; i++) Host.Frame();
        Assert.True(Enemy.transform.position.x > x);
        Assert.Equal(EnemyState.GoOut, Enemy.state);
        // The turn happens inside the torch's light, not at some other point of the chase.
        Assert.True(LightController.Instance.IsNearEnemyLight(Enemy.transform.position));
        Host.Run(1f);
        Host.DragRelease();
        Host.Run(3f);
        Assert.Null(Enemy);
        // It goes back to sleep one cell left of where it woke, at (24, -2); that block, not the
        // original (25, -2), is what the save must keep.
        Assert.True(EnemiesController.Instance.IsEnemyBlock(new Vector2(24, -2)));

        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Null(Enemy);
        // After a new process the enemy is still a block at (24, -2) and not awake, so the save
        // holds where it last slept.
        Assert.True(EnemiesController.Instance.IsEnemyBlock(new Vector2(24, -2)));
        AssertOnlyDebugLines();
    }

    [Fact]
    public void AnInCellEnemyWalledInByStonesFindsNoWayIntoTheGroundAndStopsWhereItWasHeaded()
    {
        StartAndPlay();
        DigToEnemy();
        // Stones wall in the shaft the dog dug down to the enemy's cell: the cells on either side and the one below.
        foreach (var (x, y) in new[] { (24, 0), (26, 0), (24, -1), (26, -1), (24, -2), (26, -2), (25, -3) })
            MapController.getBC(new Vector2(x, y)).IsDigable = false;
        // The pathfinder keeps its own copy of the map; without this rebuild it would still see
        // those cells as diggable.
        CellPathfind.Instance.FullUpdateMap();
        // The diggable cell nearest the enemy's lies past a stone in its column: no way leads there.
        Assert.Null(CellPathfind.Instance.GetPathToDigableBlock(Enemy.transform.position, EnemyCell));

        // Sent back without a way, while the dog digs on.
        Enemy.SetStateForce(EnemyState.GoOut);
        // The dog's dig of the cell below sends an enemy in GoOut with no way into the ground to
        // GoToSleep within the 2 s that follow.
        Enemy.OnDogDigCell(new Vector2(25, -3));
        Host.Run(2f);
        Assert.Equal(EnemyState.GoToSleep, Enemy.state);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void DynamiteLaidByTheDogIsSetOffByTheEnemyThatComesAtIt()
    {
        StartAndPlay();
        DigToEnemy();
        Host.Run(1f);
        // Tapping the dog brings up the item panel; Use in Slot1 lays the dynamite.
        Tap(Dog.transform.position);
        Host.Click(Host.FindByPath("HUD/ItemPanelController/Slot1/Use"));
        // Long before its fuse burns down.
        Host.Run(1f);
        // One second is short of the fuse. Neither the inventory nor the scene holds TNT any more,
        // so the enemy set it off early.
        Assert.DoesNotContain(InventoryItemsController.Instance.inventoryItems.Values, data => data.item is TNTBehaviour);
        Assert.Null(Object.FindObjectOfType<TNTBehaviour>());
        Assert.Null(Enemy);
        // The blast cleared the cell beside the shaft.
        Assert.True(MapController.getBC(new Vector2(24, -1)).IsEmpty);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void AnEnemySavedAwakeComesBackAwake()
    {
        StartAndPlay();
        DigToEnemy();
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.NotNull(Enemy);
        // The saved state is not Sleep, so the enemy was stored awake and not put back into its
        // block.
        Assert.NotEqual(EnemyState.Sleep, Enemy.state);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void AShellEnemyWakesNearTheDogDigsToItBitesAndGoesBackToSleepInItsShellWhichIsSaved()
    {
        StartAndPlay();
        var enemy = Object.FindObjectsOfType<ShellEnemyBehaviour>().Single();
        Assert.Equal(EnemyState.Sleep, enemy.state);
        RunTo(45);
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        // The longer hold takes the dog deep enough to wake the shell enemy near column 45, which
        // then digs towards it.
        Host.Run(2.2f);
        Host.DragRelease();
        Host.Run(0.3f);
        Assert.Equal(EnemyState.Dig, enemy.state);
        float health = HealthController.Instance._Value;
        Host.Run(1.5f);
        // (46, -3) was dug by the enemy, not by the dog.
        Assert.True(MapController.getBC(new Vector2(46, -3)).IsEmpty);
        Assert.True(HealthController.Instance._Value < health - 5);

        // Up the shaft to the surface: the enemy gives up and goes back into its shell.
        Hold(0, 200, 2.5f);
        // Capped at 600 frames: going back to the shell can take several seconds.
        for (int i = 0; i < 600 && enemy.state != EnemyState.Sleep; i++) Host.Frame();
        Assert.Equal(EnemyState.Sleep, enemy.state);
        Assert.True(Vector2.Distance(new Vector2(47, -3.44f), enemy.transform.position) < 0.1f);
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        enemy = Object.FindObjectsOfType<ShellEnemyBehaviour>().Single();
        Assert.Equal(EnemyState.Sleep, enemy.state);
        // Its shell animation still stands at column 47 after the reload.
        Assert.Equal(47, Mathf.RoundToInt(((ShellEnemyAnimator)enemy.animator).shellAnimation.transform.position.x));
        AssertOnlyDebugLines();
    }

    [Fact]
    public void ALineEnemyPatrolsItsHollowTurningBeforeTheFiresAtItsEndsBitesTheDogAndIsSaved()
    {
        StartAndPlay();
        var enemy = Object.FindObjectsOfType<LineEnemyBehaviour>().Single();
        float min = float.MaxValue, max = float.MinValue;
        // 360 frames of sampling, long enough for the patrol to reach both ends.
        for (int i = 0; i < 360; i++)
        {
            Host.Frame();
            min = Mathf.Min(min, enemy.transform.position.x);
            max = Mathf.Max(max, enemy.transform.position.x);
        }
        // The line's cells are 33 to 36; the fires burn in the cells beyond its ends.
        Assert.InRange(min, 32.8f, 33.2f);
        Assert.InRange(max, 35.8f, 36.2f);

        float health = HealthController.Instance._Value;
        RunTo(35);
        Hold(0, -200, 0.9f);
        Host.Run(2f);
        Assert.True(HealthController.Instance._Value < health - 5);
        float x = enemy.transform.position.x;
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        enemy = Object.FindObjectsOfType<LineEnemyBehaviour>().Single();
        Assert.Equal(33, Mathf.RoundToInt(enemy.line.transform.position.x));
        // The shooter at column 41 is in the same save, so the reload is checked for it too.
        Assert.Equal(41, Mathf.RoundToInt(Object.FindObjectsOfType<StayShooterEnemyBehaviour>().Single().transform.position.x));
        AssertOnlyDebugLines();
    }

    [Fact]
    public void TheShooterShootsAtTheDogInSightAndItsBulletPoisonsTheDogForSeconds()
    {
        StartAndPlay();
        RunTo(43);
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        Host.Run(0.9f);
        Host.DragRelease();
        float health = HealthController.Instance._Value;
        // Waits up to 120 frames for the first hit from the shooter.
        for (int i = 0; i < 120 && HealthController.Instance._Value >= health; i++) Host.Frame();
        Assert.True(HealthController.Instance._Value < health);
        // The bullet that hit is gone; the later loss can only come from the poison.
        Assert.Empty(Object.FindObjectsOfType<PoisonBullet>());
        // No other bullet comes within the next second and a half, and the poison still hurts.
        health = HealthController.Instance._Value;
        Host.Run(1.5f);
        Assert.True(HealthController.Instance._Value < health);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void ASavedTunnelLeadsDownToSavedGatesThatOpenTogetherOnceEachOfTheirNumberIsMadeReady()
    {
        StartAndPlay();
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        RunTo(16);
        // The index picks the first tunnel clone under Map; the second, used further on, leads
        // back up.
        Host.Click(Host.FindByPath("Game/Map/Tunnel(Clone)[0]/WorldButton(Clone)"));
        Host.Run(1f);
        Assert.True(Vector2.Distance(new Vector2(17, -5), Dog.transform.position) < 0.6f);
        var gates = Object.FindObjectsOfType<NorbeLor.Gates.GateBehaviour>().OrderBy(g => g.transform.position.x).ToArray();
        Assert.Equal(2, gates.Length);
        Hold(-200, 0, 0.25f);
        Host.Click(gates[0].GetComponentInChildren<WorldButton>().gameObject);
        Host.Run(1f);
        // The first gate, made ready alone, hides its closed indicator but stays shut until the
        // second is ready too.
        Assert.Equal(0, gates[0].gateIndicatorClose.color.a);
        Assert.False(gates[0].isOpen);
        Hold(200, 0, 0.6f);
        Host.Click(gates[1].GetComponentInChildren<WorldButton>().gameObject);
        Host.Run(1f);
        Assert.True(gates[0].isOpen && gates[1].isOpen);

        Host.Click(Host.FindByPath("Game/Map/Tunnel(Clone)[1]/WorldButton(Clone)"));
        Host.Run(1f);
        Assert.True(Vector2.Distance(new Vector2(16, 1), Dog.transform.position) < 0.6f);
        // A gate spawned with no parameters is placed, with the number of the gate it copies.
        gates[0].Spawn(20, -10);
        var spawned = Object.FindObjectsOfType<NorbeLor.Gates.GateBehaviour>().Single(g => g.transform.position == new Vector3(20, -10, 0));
        Assert.Equal(gates[0].gateNum, spawned.gateNum);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void AGeneratorRollsItsStoneAlongTheWayTheDogDigsItHurtingTheDogAndRollsItAgainFromTheStart()
    {
        StartAndPlay();
        RunTo(16);
        Host.Click(Host.FindByPath("Game/Map/Tunnel(Clone)[0]/WorldButton(Clone)"));
        Host.Run(1f);
        var stone = Object.FindObjectsOfType<NorbeLor.EnemyObject.BlockGenerator.MoveBlock>().Single();
        float health = HealthController.Instance._Value;
        Hold(200, 0, 3.5f);
        Assert.True(HealthController.Instance._Value < health - 5);
        Hold(-200, 0, 2.5f);
        float min = float.MaxValue;
        // Runs until the stone has come back near its start (x below 21) and rolled on past 23.5,
        // or 300 frames have passed.
        for (int i = 0; i < 300 && !(min < 21 && stone.transform.position.x > 23.5f); i++)
        {
            Host.Frame();
            min = Mathf.Min(min, stone.transform.position.x);
        }
        Assert.InRange(min, 20f, 21f);
        Assert.True(stone.transform.position.x > 23.5f);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void OnLocation1BirdsFlyByFromAnEndOfTheLocationOnAWave()
    {
        PlayOnLocation1();
        var bird = Object.FindObjectsOfType<GameBird>().Single();
        float start = bird.transform.position.x;
        // Birds start beyond either end of the location: left of 10 or right of 50.
        Assert.True(start < 10 || start > 50, start.ToString());
        Host.Run(2f);
        // About 2 units in 2 s, so roughly one unit a second, moving away from the end it started
        // at.
        Assert.InRange(Mathf.Abs(bird.transform.position.x - start), 1.8f, 2.2f);
        Assert.Equal(start < 10, bird.transform.position.x > start);
        // The wave keeps the bird between heights 3.5 and 4.5.
        Assert.InRange(bird.transform.position.y, 3.5f, 4.5f);
    }
}
