using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins.Demo;
using Xunit;

/// <summary>The light around the dog and its irises, the scenery that follows the camera and the dog, the plugins' leftovers.</summary>
public class SceneryTests : GameTest
{
    private static float Radius { get { return LightController.Instance.LightMaterial.GetVector("_Point").w; } }

    private static float IrisRadius { get { return LightController.Instance.LightMaterialUI.GetVector("_Point").w; } }

    /// <summary>Digs straight down until the dog is in the given row.</summary>
    private static void DigTo(int row)
    {
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        for (int i = 0; i < 600 && Dog.transform.position.y > 0.2f - row; i++) Host.Frame();
        Host.DragRelease();
        Host.Run(1f);
    }

    [Fact]
    public void TheLightIsWideOnTheSurfaceNarrowDeepDownShowsOnlyTheItemsItReachesGrowsWithTheUpgradeAndClosesOverAWindow()
    {
        StartAndPlay();
        Assert.InRange(Radius, 14f, 14.4f);
        string screen = Scenes.Screen();
        Assert.Contains("CollectionItem(Clone): cell (9, 2), buried, lit", screen);
        // The torch at x 29 lights its area too.
        Assert.Contains("torches lit around the screen: 1", screen);
        // Each frame's lights replace the last frame's, which are let go.
        var lights = LightController.Instance.LightMaterial.GetTexture("_Lights");
        Host.Frame();
        Assert.True(lights == null);

        DigTo(4);
        Assert.Equal((10, -4), (Mathf.RoundToInt(Dog.transform.position.x), Mathf.RoundToInt(Dog.transform.position.y)));
        Assert.InRange(Radius, 1.35f, 1.45f);
        screen = Scenes.Screen();
        Assert.Contains("CollectionItem(Clone): cell (9, 2), buried, in the dark", screen);
        Assert.Contains("CollectionItem(Clone): cell (9, 3), buried, lit", screen);

        // Two levels of the light's upgrade: the dog sees two cells deeper as well.
        LightController.Instance.Upgrader.Buy();
        LightController.Instance.Upgrader.Buy();
        Host.Run(1f);
        Assert.InRange(Radius, 2.15f, 2.25f);
        Assert.Contains("CollectionItem(Clone): cell (9, 2), buried, lit", Scenes.Screen());

        // A window opens behind an iris that closes on the dog and opens again.
        AchievementWindow.Instance.Open();
        Host.Run(0.3f);
        Assert.InRange(IrisRadius, 1f, 11f);
        Assert.Contains("Iris: radius", Scenes.Screen());
        Host.Run(2f);
        Assert.True(AchievementWindow.Instance.gameObject.activeSelf);
        Assert.False(LightController.Instance.uilightGO.activeSelf);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void TheDeathIrisClosesOnTheDeadDogAndOpensAtTheKennelWithoutWideningTheLight()
    {
        StartAndPlay();
        Hold(200, 0, 0.5f);
        HealthController.Instance.AddHealth(-200);
        for (int i = 0; i < 300 && !LightController.Instance.uilightGO.activeSelf; i++) Host.Frame();
        Host.Run(0.5f);
        Assert.InRange(IrisRadius, 1f, 16f);
        // The iris reopened at the kennel; the light around the dog was never wider than the surface's.
        float widest = 0;
        for (int i = 0; i < 180; i++)
        {
            Host.Frame();
            widest = Mathf.Max(widest, Radius);
        }
        Assert.Equal(8, Mathf.RoundToInt(Dog.transform.position.x));
        Assert.False(LightController.Instance.uilightGO.activeSelf);
        Assert.InRange(widest, 14f, 14.4f);
    }

    [Fact]
    public void TheBackgroundLayersFollowTheCameraByTheirFactorsAndTheShadowAndArrowFollowTheDog()
    {
        StartAndPlay();
        var layers = Object.FindObjectsOfType<ParallaxLayer>();
        var far = layers.Single(l => l.name == "Far");
        var near = layers.Single(l => l.name == "Near");
        float camera = Camera.main.transform.position.x, farX = far.transform.position.x, nearX = near.transform.position.x;
        RunTo(14);
        float moved = Camera.main.transform.position.x - camera;
        Assert.True(moved > 2f);
        Assert.Equal(farX + moved * 0.8f, far.transform.position.x, 2);
        Assert.Equal(nearX + moved * 0.4f, near.transform.position.x, 2);

        var arrow = Object.FindObjectOfType<DogArrow>();
        Assert.Equal(Dog.transform.position + new Vector3(0, 1.5f, 0), arrow.transform.position);
        var shadow = Object.FindObjectOfType<DogShadowController>().shadowGO;
        Assert.False(shadow.activeSelf);
        // Up in the air, the shadow lies on the ground under the dog.
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, 200));
        Host.Run(0.4f);
        Host.DragRelease();
        Host.Frame();
        Assert.True(shadow.activeSelf);
        Assert.Equal(Dog.transform.position.x, shadow.transform.position.x, 2);
        Assert.Equal(1.124f, shadow.transform.position.y, 2);

        // The flower on the surface plays its idle clip over and over.
        var flower = Object.FindObjectOfType<AnimatedGroundObject>();
        Assert.Equal("Idol_Calm", flower.animation.state.GetCurrent(0).Animation.Name);
        Assert.Contains("Flower: cell (12, -1), Idol_Calm", Scenes.Screen());

        // The torch's flames flicker: now and then one fades out and back.
        var flames = Object.FindObjectsOfType<LighterBehaviour>().Single(l => l.fireEffect.Count > 0).fireEffect.Select(f => f.GetComponent<SpriteRenderer>()).ToList();
        bool flickered = false;
        for (int i = 0; i < 120 && !flickered; i++, Host.Frame()) flickered = flames.Any(f => f.color.a < 1);
        Assert.True(flickered);
    }

    [Fact]
    public void TheDisabledFeatureDemosDrawTheirPanelAndTheAppMetricaHelpersBuildTheirObjects()
    {
        var demo = new GameObject("Demo").AddComponent<AddressBookDemo>();
        Host.Frame();
        Assert.Equal(new[] { "Box: AddressBook is disabled. Enable it in NPSettings to try its demo.", "Button: Back" }, demo.drawn);

        var location = new Coordinates { Latitude = 55.75, Longitude = 37.62 }.ToLocation();
        Assert.Equal("android.location.Location", location.className);
        Assert.Equal(new[] { "setLatitude", "setLongitude" }, location.calls.Select(c => c.Key));
        Assert.Equal(new object[] { 55.75, 37.62 }, location.calls.Select(c => c.Value.Single()));
        var preload = new YandexAppMetricaPreloadInfo("tracking");
        Assert.Equal("tracking", preload.TrackingId);
        Assert.Empty(preload.AdditionalInfo);
    }
}
