using System.Linq;
using NorbeLor.EnemyObject.Idol;
using NorbeLor.EnemyObject.Thicket;
using NorbeLor.Spikes;
using UnityEngine;
using Xunit;

/// <summary>Location 0's hazards: a thicket in cell (6, 5), spikes on the floor of cell (6, 6), a poison idol in cell (4, 6).</summary>
public class HazardTests : GameTest
{
    /// <summary>A new game saved and started again: the one hazard of its kind that the template placed comes back from the save, in its cell.</summary>
    private static T StartWithSaved<T>(int x, int depth) where T : Component
    {
        StartAndPlay();
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        var hazard = Object.FindObjectsOfType<T>().Single();
        Assert.Equal(new Vector3(x, -depth, 0), hazard.transform.position);
        return hazard;
    }

    /// <summary>The dog digs down at x 7 to row 5, beside the thicket, and runs into it.</summary>
    private static void BreakTheThicket()
    {
        RunTo(7);
        Hold(0, -200, 3.6f);
        Assert.Equal(new Vector2(7, -5), (Vector2)MapController.getBC(Dog.transform.position).Position);
        Hold(-200, 0, 0.2f);
    }

    [Fact]
    public void AThicketIsLoadedFromTheSaveAndBreaksWhenTheDogRunsIntoIt()
    {
        var thicket = StartWithSaved<ThicketBehaviour>(6, 5);
        BreakTheThicket();
        Assert.True(thicket == null);
        Assert.False(ThicketBehaviour.ExistsPosition(new Vector3(6, -5, 0)));
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.Empty(Object.FindObjectsOfType<ThicketBehaviour>());
        AssertOnlyDebugLines();
    }

    [Fact]
    public void SpikesAreLoadedFromTheSaveAndHurtTheDogEveryTwoSecondsWhileItTouchesThem()
    {
        Assert.Equal(SpikesType.down, StartWithSaved<SpikesBehaviour>(6, 6).spikeType);
        BreakTheThicket();
        // Into the thicket's cell and down onto the spikes: a hit at once and one every 2 seconds (health comes back by 1 a
        // second underground).
        var health = HealthController.Instance;
        float before = health._Value;
        Hold(-200, 0, 0.3f);
        Assert.Equal(new Vector2(6, -6), (Vector2)MapController.getBC(Dog.transform.position).Position);
        Assert.InRange(before - health._Value, 3.5f, 5f);
        float onSpikes = health._Value;
        Host.Run(2f);
        Assert.InRange(onSpikes - health._Value, 2.5f, 4f);
        // Off them to the right: no more hits.
        Hold(200, 0, 0.5f);
        float off = health._Value;
        Host.Run(3f);
        Assert.True(health._Value > off);

        // Spikes spawned with no parameters sit on the top of their cell, which holds them; spikes generated under a block
        // mark their own cell, not the block.
        Object.FindObjectOfType<SpikesBehaviour>().Spawn(10, -8);
        var spawned = Object.FindObjectsOfType<SpikesBehaviour>().Single(s => s.transform.position == new Vector3(10, -8, 0));
        Assert.Equal(SpikesType.top, spawned.spikeType);
        Assert.Equal(ContainObjectType.Spike, MapController.getBC(new Vector2(10, -8)).ContainType);
        MapController.Instance.ExplodeZone(0, new Vector2(12, -8));
        SpikesBehaviour.Generate(12, -8);
        Assert.Single(Object.FindObjectsOfType<SpikesBehaviour>(), s => s.transform.position == new Vector3(12, -8, 0));
        Assert.Equal(ContainObjectType.Spike, MapController.getBC(new Vector2(12, -8)).ContainType);
        Assert.NotEqual(ContainObjectType.Spike, MapController.getBC(new Vector2(12, -7)).ContainType);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void AnIdolIsLoadedFromTheSaveAndShootsPoisonArrowsOnlyWhileTheDogIsInFrontOfIt()
    {
        StartWithSaved<PoisonArrowIdol>(4, 6);
        BreakTheThicket();
        Hold(-200, 0, 0.3f);
        // Off the spikes, left into the cell in front of the idol: it shoots an arrow every 3 seconds, which flies right, hits
        // the dog and poisons it (3 health a second for 3 seconds; health comes back by 1 a second underground).
        Hold(-200, 0, 0.3f);
        Assert.Equal(new Vector2(5, -6), (Vector2)MapController.getBC(Dog.transform.position).Position);
        for (int i = 0; i < 240 && Object.FindObjectOfType<PoisonBullet>() == null; i++) Host.Frame();
        var arrow = Object.FindObjectOfType<PoisonBullet>();
        Assert.True(arrow.transform.position.x < 4.5f);
        float health = HealthController.Instance._Value;
        for (int i = 0; i < 60 && arrow.gameObject.activeSelf; i++) Host.Frame();
        Assert.False(arrow.gameObject.activeSelf);
        Host.Run(2.5f);
        Assert.InRange(health - HealthController.Instance._Value, 5f, 9f);
        // Back out of its sight: it shoots no more.
        Hold(200, 0, 0.5f);
        Assert.True(Dog.transform.position.x > 5.9f);
        bool shot = false;
        for (int i = 0; i < 150; i++, Host.Frame()) shot |= Object.FindObjectOfType<PoisonBullet>() != null;
        Assert.False(shot);
        AssertOnlyDebugLines();
    }
}
