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

        FoodController.Instance.SetFood(40, true);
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
}
