using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The dog on the map, driven by the joystick as the player drives it.</summary>
public class DigTests : GameTest
{
    private static bool Dug(int x, int y) { return MapController.getBC(new Vector2(x, y)).IsEmpty; }

    [Fact]
    public void ANeighbourMatchesTheFlagsOfItsOwnTypeOnly()
    {
        var stone = new Neighbour { Stone = new GameObject().AddComponent<DropStoneBehaviour>() };
        Assert.True(stone.CheckFlags(Neighbour.NType.Stone | Neighbour.NType.Block));
        var nothing = new Neighbour();
        Assert.False(nothing.CheckFlags(Neighbour.NType.Block | Neighbour.NType.DestroyTrap));
        Assert.True(nothing.CheckFlags(Neighbour.NType.None));
    }

    [Fact]
    public void TheDogRunsBothWaysOnTheSurfaceAndInATunnel()
    {
        StartAndPlay();
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(200, 0));
        Host.Run(0.5f);
        Assert.Equal(MovementState.Run, Dog.state);
        Host.DragRelease();
        Host.Frame();
        Assert.InRange(Dog.transform.position.x, 10.8f, 11.2f);
        Hold(-200, 0, 1f);
        Assert.InRange(Dog.transform.position.x, 8.8f, 9.2f);
        Assert.InRange(Dog.transform.position.y, 0.8f, 1f);

        // A tunnel two cells long in the top row: the dog runs back along it.
        Hold(0, -200, 0.5f);
        Hold(200, 0, 1.2f);
        Assert.Equal(11, Mathf.RoundToInt(Dog.transform.position.x));
        Hold(-200, 0, 0.8f);
        Assert.Equal(9, Mathf.RoundToInt(Dog.transform.position.x));
        Assert.Equal(0, Mathf.RoundToInt(Dog.transform.position.y));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheDogStopsAtEitherEndOfTheMapAndTurnsBackFromIt()
    {
        StartAndPlay();
        RunToShop();
        Hold(-200, 0, 2f);
        Assert.InRange(Dog.transform.position.x, 0.5f, 1f);
        Assert.InRange(Dog.transform.position.y, 0.8f, 1f);
        Assert.Equal(MovementState.Idle, Dog.state);
        // Up with the jetpack, then steered on in the air: the map's side stops the dog, which lands at the end.
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, 200));
        Host.Run(1.4f);
        Host.DragRelease();
        Hold(-200, 0, 1.5f);
        Assert.InRange(Dog.transform.position.x, -0.5f, 0.5f);
        Assert.InRange(Dog.transform.position.y, 0.8f, 1f);
        Hold(200, 0, 1f);
        Assert.InRange(Dog.transform.position.x, 1.5f, 2.5f);

        Hold(200, 0, 26f);
        Assert.InRange(Dog.transform.position.x, MapController.MAP_WIDTH - 2, MapController.MAP_WIDTH - 1.5f);
        Assert.InRange(Dog.transform.position.y, 0.8f, 1f);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void HoldingDownKeepsDiggingAtACostAndTheDugCellsStayAfterAReload()
    {
        StartAndPlay();
        float food = FoodController.Instance.Value, energy = EnergyController.Instance.Value;
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        Host.Run(0.3f);
        Assert.Equal(MovementState.Dig, Dog.state);
        Assert.Equal("DigDown", Dog.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
        Host.Run(0.7f);
        Host.DragRelease();
        Host.Run(1f);
        Assert.Equal(-1, Mathf.RoundToInt(Dog.transform.position.y));
        Assert.True(Dug(10, 0) && Dug(10, -1) && !Dug(10, -2));
        Assert.True(FoodController.Instance.Value < food && EnergyController.Instance.Value < energy);

        PauseAndSave();
        Host.Reset();
        StartAndPlay();
        Assert.True(Dug(10, 0) && Dug(10, -1) && !Dug(10, -2));
        Assert.Equal(-1, Mathf.RoundToInt(Dog.transform.position.y));
        Assert.Empty(Host.Errors);
    }

    private static void AssertDownIsRefused()
    {
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        Host.Frame();
        Assert.Equal("DontDigDown", Dog.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
        Host.DragRelease();
        Host.Run(1.5f);
        Assert.False(Dug(10, 0));
    }

    [Fact]
    public void ARefusedDigPlaysTheCantDigAnimation()
    {
        StartAndPlay();
        MapController.getBC(new Vector2(10, 0)).IsDigable = false;
        AssertDownIsRefused();

        // Out of energy, the dog is too sleepy to dig; out of food, it does not dig either.
        MapController.getBC(new Vector2(10, 0)).IsDigable = true;
        EnergyController.Instance.SetEnergy(0.5f, true);
        AssertDownIsRefused();
        EnergyController.Instance.SetEnergy(100, true);
        FoodController.Instance.SetFood(0, true);
        AssertDownIsRefused();
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheJetpackLiftsTheDogAHighFallHurtsAndTheDogJumpsIntoAHole()
    {
        StartAndPlay();
        Hold(0, -200, 0.5f);
        Assert.Equal(0, Mathf.RoundToInt(Dog.transform.position.y));
        // Up and to the right, out of the hole: the lid closes behind the dog, which lands beside it.
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(100, 200));
        Host.Run(1.3f);
        Assert.Equal(MovementState.Climb, Dog.state);
        Host.DragRelease();
        Host.Run(1f);
        Assert.InRange(Dog.transform.position.y, 0.8f, 1f);
        Assert.True(Dog.transform.position.x > 10.5f);
        float health = HealthController.Instance._Value;

        // Straight up to the ceiling of the sky, then a fall of four cells and more.
        Hold(0, 200, 2f);
        Assert.Equal(MovementState.Idle, Dog.state);
        Assert.True(HealthController.Instance._Value < health - 20);

        // A flight at full boost into a ceiling hurts as the highest fall does.
        HealthController.Instance.SetHealth(100, true);
        HealthController.Instance.DamageForBoostFlyStop();
        Assert.Equal(30, HealthController.Instance._Value, 3);

        // Back over the hole; down jumps in.
        float x = Dog.transform.position.x;
        Hold(-200, 0, (x - 10f) / Dog.moveSpeed);
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        Host.Frame();
        Assert.Equal(MovementState.JumpDown, Dog.state);
        Host.DragRelease();
        Host.Run(2f);
        Assert.Equal(0, Mathf.RoundToInt(Dog.transform.position.y));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheDepthMeterShowsUndergroundAndFollowsTheDog()
    {
        StartAndPlay();
        var meter = Object.FindObjectOfType<DepthMeter>();
        Host.Run(1f);
        Assert.Equal(0f, meter.canvas.alpha);
        float surface = meter.circle.anchoredPosition.y;

        Hold(0, -200, 1.6f);
        Assert.Equal(-2, Mathf.RoundToInt(Dog.transform.position.y));
        Assert.Equal(1f, meter.canvas.alpha);
        Assert.True(meter.circle.anchoredPosition.y < surface);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AStoneOverADugCellShakesFallsAndHurtsTheDogAndTNTBreaksAnUnbreakableOne()
    {
        StartAndPlay();
        // The location's template buried a round stone in cell (14, 0); the dog digs in under it.
        var stone = Object.FindObjectOfType<DropStoneBehaviour>();
        Assert.Equal(new Vector3(14, 0, 0), stone.transform.position);
        var drops = new GameObject("DropCounter").AddComponent<DropStoneCounter>();
        Hold(200, 0, 2.5f);
        Hold(0, -200, 1f);
        Hold(-200, 0, 0.5f);
        Assert.Equal(new Vector2(14, -1), (Vector2)MapController.getBC(Dog.transform.position).Position);
        float health = HealthController.Instance._Value;
        Assert.False(stone.isDroppped);
        Host.Run(2f);
        Assert.True(stone != null && HealthController.Instance._Value >= health);
        Host.Run(2f);
        Assert.True(HealthController.Instance._Value < health);
        // The drop counts once towards the achievements.
        Assert.Equal(1, drops.count);
        // It is a stone that only dynamite breaks: it stays where it fell, and dynamite beside it breaks it.
        Assert.True(stone != null && stone.isDroppped);
        var tnt = new GameObject("TNT").AddComponent<TNTBehaviour>();
        tnt.transform.position = new Vector3(15, Mathf.Round(stone.transform.position.y), 0);
        tnt.Explode();
        Host.Frame();
        Assert.True(stone == null);
        // Its dust takes the dig animation of the ground at its depth.
        Assert.Equal("DigSand", Object.FindObjectsOfType<DigAnimationController>().Single().animator.runtimeAnimatorController.name);
    }

    /// <summary>Adds up the drop-stone progress that the achievements are told of.</summary>
    private class DropStoneCounter : ExEvent.EventBehaviour
    {
        public int count;

        [ExEvent.ExEventHandler(typeof(AchievementEvents.OnProgressAdd))]
        public void OnProgressAdd(AchievementEvents.OnProgressAdd e)
        {
            if (e.type == AchievementConditionTypes.DROP_STONE) count += (int)e.value;
        }
    }

    [Fact]
    public void ARoundStoneHeldInTheTriggersOfTheStonesLayerFallsOnlyOnceItHasLeftThemAll()
    {
        StonesController.circleStoneLayer = 14;
        DropStoneBehaviour stone = null;
        Host.Build(() =>
        {
            var go = new GameObject("RoundStone") { layer = 11 };
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().radius = 0.45f;
            stone = Scenes.Wire(go.AddComponent<DropStoneBehaviour>());
        });
        Collider2D Holder()
        {
            var trigger = new GameObject("Holder") { layer = 14 }.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            return trigger;
        }
        var first = Holder();
        var second = Holder();
        var body = stone.GetComponent<Rigidbody2D>();
        body.gravityScale = 0;
        // Out of one, still in the other: it stays held.
        first.transform.position = Vector3.right * 5;
        stone.SendMessage("OnTriggerExit2D", first);
        Assert.Equal(0, body.gravityScale);
        // Out of the last: it falls.
        second.transform.position = Vector3.left * 5;
        stone.SendMessage("OnTriggerExit2D", second);
        Assert.Equal(1, body.gravityScale);
    }

    [Fact]
    public void ABuriedBoxDugOutFallsAndBreaksOpen()
    {
        StartAndPlay();
        // The template buried a box in cell (11, 1). A shaft at x 10 leads beside it; one at x 12 and a
        // cell dug from it leave the cell under the box open.
        var box = Object.FindObjectOfType<BoxBehaviour>();
        Hold(0, -200, 1f);
        Hold(0, 200, 1f);
        Hold(200, 0, 1f);
        Hold(0, -200, 1.4f);
        Hold(-200, 0, 0.2f);
        Hold(200, 0, 0.3f);
        Hold(0, 200, 1.4f);
        Assert.True(box.closed && box.transform.position == new Vector3(11, -1, 0));
        Hold(-200, 0, (Dog.transform.position.x - 10f) / Dog.moveSpeed);
        Hold(0, -200, 0.1f);
        Assert.Equal(new Vector2(10, -1), (Vector2)MapController.getBC(Dog.transform.position).Position);

        Hold(200, 0, 0.2f);
        Assert.Equal(-2, Mathf.RoundToInt(box.transform.position.y));
        Assert.False(box.closed);
        // It threw out eight crystals: the dog picks up what falls on it, the rest lie loose, one each, over a reload.
        Host.Run(4f);
        var left = Object.FindObjectsOfType<ItemBehaviour>().Where(i => i.isCrystalItem).ToList();
        Assert.Equal(8, left.Count + CrystalController.Instance.Crystals - 6);
        int loose = left.Count(i => i.state == ItemBehaviour.ItemState.Free);
        PauseAndSave();
        var saved = Singleton<DBController>.Instance.GetObjects<DBDateItem>(0).Where(i => i.State == ItemBehaviour.ItemState.Free).ToList();
        Assert.Equal(loose, saved.Count);
        Assert.All(saved, i => Assert.Equal(1, i.Count));
        Assert.Empty(Host.Errors);
    }
}
