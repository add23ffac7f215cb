using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>The game's sounds: the events' sounds, the dog's loops, the music of the menu, the loader and the location, the mixer's snapshots.</summary>
public class SoundTests : GameTest
{
    private static SoundsController Sounds { get { return SoundsController.instance; } }

    /// <summary>The clip the source plays, or null when it is silent.</summary>
    private static string Playing(AudioSource source) { return source.isPlaying ? source.clip.name : null; }

    private static string Mix { get { return Sounds.inGameSnapshot.audioMixer.currentSnapshot.name; } }

    [Fact]
    public void TheMenuTheLoaderAndTheLocationHaveTheirMusicTheDogsMovesTheirSoundsAndWindowsAndPauseTheirMix()
    {
        PlayerPrefs.SetString("SkipTutorial", "true");
        PlayerPrefs.SetInt("comics_1", 1);
        Scenes.Start();
        Host.Run(3f);
        Assert.Equal("MainMenuMusic", Playing(Sounds.mainMenuSource));
        Host.Click(Host.FindByPath("Play"));
        for (int i = 0; i < 300 && !LoadingScreen.IS_LOADING_NOW; i++) Host.Frame();
        Assert.Equal("LoaderMusic", Playing(Sounds.loaderSource));
        Assert.Equal("LoaderSnapshot", Mix);
        Assert.Null(Playing(Sounds.mainMenuSource));
        for (int i = 0; i < 300 && LoadingScreen.IS_LOADING_NOW; i++) Host.Frame();
        Host.Run(1f);
        Assert.Null(Playing(Sounds.loaderSource));
        Assert.Equal("AMB_ONGROUND", Playing(Sounds.ambOnGroundSource));
        Assert.True(Sounds.ambOnGroundSource.loop);
        Assert.Equal("inGameSnapshot", Mix);

        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(200, 0));
        Host.Run(0.5f);
        Assert.StartsWith("DOG_STEP_", Playing(Sounds.sourceRun));
        Host.DragRelease();
        Host.Run(1f);
        // Stopped, the dog's steps are heard no more.
        bool stepping = false;
        for (int i = 0; i < 60; i++, Host.Frame()) stepping |= Playing(Sounds.sourceRun) != null;
        Assert.False(stepping);
        // Digging sounds on for as long as the dog digs, past the clip's end.
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, -200));
        Host.Run(1.5f);
        Assert.Equal("DOG_DIG", Playing(Sounds.sourceRun));
        Host.DragRelease();
        Host.Run(1f);
        Assert.Null(Playing(Sounds.sourceRun));
        Host.DragBegin(Host.FindByPath("TouchBehaviour"), new Vector2(0, 200));
        Host.Run(0.5f);
        Assert.Equal("JET_LOOP", Playing(Sounds.sourceRun));
        Assert.True(Sounds.sourceRun.loop);
        Host.DragRelease();
        Host.Run(2f);

        Host.Click(Host.FindByPath("PauseButtons/Pause/Pause"));
        Host.Run(1f);
        Assert.Equal("inWindowSnapshot", Mix);
        Host.Click(Host.FindByPath("PauseButtons/Unpause/Unpause"));
        Host.Run(1f);
        Assert.Equal("inGameSnapshot", Mix);
        Tap(Dog.transform.position);
        Assert.Equal("inWindowSnapshot", Mix);
        Tap(Dog.transform.position);
        Host.Run(1.5f);
        Assert.Equal("inGameSnapshot", Mix);
        AssertOnlyDebugLines();
    }

    [Fact]
    public void TheComicsLastVoiceLinesFollowItALoopedSoundLoopsTheStonesLoadAndAKeyRunsTheItemsAwake()
    {
        // The first start's comic, skipped: its last voice lines follow, one after the other.
        StartAndPlay(firstComicSeen: false);
        Host.Click(Host.FindByPath("Comics/StartComics(Clone)/Skip/Skip"));
        Host.Run(0.5f);
        Assert.Equal("Comics1Voice1", Playing(Sounds.comicsAudioSource));
        Host.Run(1.5f);
        Assert.Equal("Comics1Voice2", Playing(Sounds.comicsAudioSource));

        // A sound played to loop plays on past its end.
        Sounds.PlaySound(AudioTypes.ROCK_START_FAll, true);
        Host.Run(2.5f);
        Assert.Contains(Sounds.source, s => Playing(s) == "ROCK_START_FAll");

        // The stones' Load brings the saved stones back.
        var stones = Singleton<StonesController>.Instance;
        int count = stones.GetCircleStonesList().Count + stones.GetSquareStonesList().Count;
        Assert.True(count > 0);
        stones.Load();
        Host.Run(0.5f);
        Assert.Equal(2 * count, stones.GetCircleStonesList().Count + stones.GetSquareStonesList().Count);

        // A key laid on the map is set up as every item is (drawn over the ground).
        var chests = Singleton<ChestController>.Instance;
        chests.SpawnKey(chests.KeysPrefabs.First(), Dog.transform.position, new factoryFramework.database.DBDataKey());
        Assert.Equal(27, Object.FindObjectsOfType<KeyBehaviour>().Single(k => k.gameObject.activeInHierarchy).SpriteRenderer.sortingOrder);
        AssertOnlyDebugLines();
    }
}
