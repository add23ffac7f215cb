using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The dog's needs: the stats, their bars, their rules.</summary>
public class NeedsTests : GameTest
{
    private static float Fill(string bar) { return Host.FindByPath("HUD/" + bar + "/fill").GetComponent<Image>().fillAmount; }

    [Fact]
    public void EnergyDrainsHealthComesBackByPlaceTheBarsShowThemAndTheySurviveAReload()
    {
        StartAndPlay();
        var energy = EnergyController.Instance;
        var health = HealthController.Instance;
        float before = energy.Value;
        Host.Run(2f);
        Assert.True(energy.Value < before);

        // On the surface health comes back by 4 % a second, underground by 1 %.
        health.SetHealth(50, true);
        Host.Run(1f);
        Assert.InRange(health._Value, 53.5f, 54.5f);
        Assert.InRange(Fill("Health"), 0.53f, 0.55f);
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        Host.Run(0.3f);
        Host.DragRelease();
        Host.Run(1f);
        health.SetHealth(50, true);
        Host.Run(1f);
        Assert.InRange(health._Value, 50.5f, 51.5f);

        // Energy comes back by a unit a minute away, on top of the saved value.
        FoodController.Instance.SetFood(40, true);
        energy.SetEnergy(energy.Upgrader.GetMaxValue() / 2, true);
        float food = FoodController.Instance.Value, energyNow = energy.Value, healthNow = health._Value;
        PauseAndSave();
        NewProcess();
        StartAndPlay();
        Assert.InRange(FoodController.Instance.Value, food - 1, food);
        Assert.InRange(EnergyController.Instance.Value, energyNow - 1, energyNow + 1);
        Assert.InRange(HealthController.Instance._Value, healthNow - 1, healthNow + 3);
        Assert.InRange(Fill("Food"), 0.39f, 0.4f);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheKennelsStickersShowWhileTheDogIsAtHomeWhereItStartsAndGoWhenItLeaves()
    {
        StartAndPlay();
        Host.Run(1f);
        Assert.True(Host.FindByPath("KennelStickers/Sleep").activeSelf);
        Hold(200, 0, 1.5f);
        Assert.False(Host.FindByPath("KennelStickers/Sleep").activeSelf);
        // Passing through the kennel's area quicker than the stickers' delay leaves them closed.
        var kennel = MultipleTrigger.Instance;
        kennel.OnTriggerEnter2D(Dog.GetComponent<Collider2D>());
        Host.Frame();
        kennel.OnTriggerExit2D(Dog.GetComponent<Collider2D>());
        Host.Run(1f);
        Assert.False(Host.FindByPath("KennelStickers/Sleep").activeSelf);
        Hold(-200, 0, 1.5f);
        Assert.True(Host.FindByPath("KennelStickers/Sleep").activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AtTheKennelIdlingAndTheHomeEatButtonBuyFoodForGoldOrShowTheNoGoldCloud()
    {
        StartAndPlay();
        var food = FoodController.Instance;
        var money = MoneyController.Instance;
        food.SetFood(20, true);
        money.AddMoney(-money.Money);
        // Standing still at home without gold: the no-gold cloud.
        Hold(-200, 0, 1f);
        Assert.True(AutoEatController.Instance.triggered);
        Host.Run(2f);
        Assert.True(InterfaceController.instance.noGoldCloud.gameObject.activeSelf);
        Assert.InRange(food.Value, 19.5f, 20f);

        // The home-eat button sells food at the home price, for what gold there is.
        money.AddMoney(50);
        Host.Click(Host.FindByPath("HomeEat"));
        Assert.Equal(0, money.Money);
        Assert.InRange(food.Value, 20f, 20.5f);

        // With gold, the idle dog eats until its bowl is full.
        money.AddMoney(500);
        Host.Run(8f);
        Assert.True(food.Value > 95);
        Assert.Equal(200, money.Money);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AtNoEnergyTheDogSleepsItsEnergyComesBackAndTheSleepScreensButtonsWakeIt()
    {
        StartAndPlay();
        var energy = EnergyController.Instance;
        var sleep = SleepController.Instance;
        energy.SetEnergy(0.5f, true);
        Hold(200, 0, 0.3f);
        Assert.True(sleep.IsSleeping && !sleep.IsSleepingHouse);
        Assert.Contains("SleepScreen/Zzz", Scenes.Screen());
        // The Zzz flips through its frames.
        var zzz = sleep.sleepGO.GetComponent<SpriteRenderer>();
        var frame = zzz.sprite;
        Host.Run(0.1f);
        Assert.NotSame(frame, zzz.sprite);
        string left = Text("SleepScreen/SleepTimer/Time");
        float before = energy.Value;
        Host.Run(2f);
        Assert.True(energy.Value > before);
        Assert.NotEqual(left, Text("SleepScreen/SleepTimer/Time"));

        // The free bonus, once: a full bar, and the dog wakes; a drag does not put it back to sleep.
        Host.Click(Host.FindByPath("SleepScreen/FreeEnergy/FreeEnergy"));
        Assert.False(sleep.IsSleeping);
        Assert.True(energy.Value >= 99);
        Assert.False(energy.CanGetBonus());

        // In the kennel, from its sticker: the dog sleeps there; the ad refills the bar and wakes it.
        Hold(-200, 0, 1f);
        energy.SetEnergy(10, true);
        Host.Click(Host.FindByPath("KennelStickers/Sleep/Sleep"));
        Assert.True(sleep.IsSleepingHouse);
        Assert.Contains("SleepScreen/KennelZzz", Scenes.Screen());
        Host.Click(Host.FindByPath("SleepScreen/AdEnergy/AdEnergy"));
        Host.Run(1f);
        Assert.False(sleep.IsSleeping);
        Assert.True(energy.Value >= 99);

        // Crystals buy the energy item's share.
        energy.SetEnergy(0.5f, true);
        Hold(-200, 0, 0.1f);
        Assert.True(sleep.IsSleeping);
        Host.Click(Host.FindByPath("SleepScreen/CrystalEnergy/CrystalEnergy"));
        Assert.Equal(1, CrystalController.Instance.Crystals);
        Assert.InRange(energy.Value, 50f, 51f);
        Assert.False(sleep.IsSleeping);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void AtZeroHealthTheDogDiesToTheKennelAndRevivesForCrystalsFreeTheFirstTime()
    {
        StartAndPlay();
        Hold(200, 0, 0.5f);
        BagController.Instance.PlaceToBag("2b7d5c1e-8f4a-4e6b-9c3d-0a1f2e3d4c5b", false);
        HealthController.Instance.AddHealth(-200);
        Assert.False(DeathContoller.Instance.IsAlive);
        // The bag's treasures drop where the dog died.
        Assert.Empty(BagController.Instance._itemsInBag);
        var dropped = Assert.Single(Object.FindObjectsOfType<ItemBehaviour>(), i => i.state == ItemBehaviour.ItemState.Free);
        Assert.Equal(11, Mathf.RoundToInt(dropped.transform.position.x));
        Host.Run(6f);
        Assert.Equal(8, Mathf.RoundToInt(Dog.transform.position.x));
        string left = Text("KennelStickers/ReviveTimer/Time");
        Host.Run(2f);
        Assert.NotEqual(left, Text("KennelStickers/ReviveTimer/Time"));

        Host.Click(Host.FindByPath("KennelStickers/Revive/Revive"));
        Assert.True(DeathContoller.Instance.IsAlive);
        Assert.Equal(6, CrystalController.Instance.Crystals);

        // The next revive costs crystals, by the time left.
        Host.Run(1f);
        HealthController.Instance.AddHealth(-200);
        Host.Run(6f);
        Assert.Equal("2", Text("KennelStickers/Revive/Cost"));
        Host.Click(Host.FindByPath("KennelStickers/Revive/Revive"));
        Assert.True(DeathContoller.Instance.IsAlive);
        Assert.Equal(4, CrystalController.Instance.Crystals);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ALowStatSlowsTheDogAndFearGrowsWithDepthAndFallsNearALight()
    {
        StartAndPlay();
        FoodController.Instance.SetFood(0, true);
        Hold(200, 0, 1f);
        Assert.True(SlowDogController.IsSlowDog());
        Assert.InRange(Dog.transform.position.x, 11f, 11.6f);
        FoodController.Instance.SetFood(100, true);
        Hold(200, 0, 1f);
        Assert.InRange(Dog.transform.position.x, 12.8f, 13.6f);

        Assert.Equal(1f, ScareController.Instance.GetScare());
        // A level of courage bought leaves the bar full.
        MoneyController.Instance.AddMoney(100);
        ScareController.Instance.Upgrader.Buy();
        Assert.Equal(125, ScareController.Instance.Upgrader.GetMaxValue());
        Assert.Equal(1f, ScareController.Instance.GetScare());
        Hold(0, -200, 1.4f);
        Assert.Equal(-2, Mathf.RoundToInt(Dog.transform.position.y));
        float scared = ScareController.Instance.GetScare();
        Assert.True(scared < 1f);
        Assert.True(Fill("Fear") < 1f);
        var torch = new GameObject("Torch").AddComponent<LighterBehaviour>();
        torch.transform.position = Dog.transform.position + Vector3.right;
        Host.Run(1f);
        Assert.True(ScareController.Instance.GetScare() > scared);
        Assert.Empty(Host.Errors);
    }
}
