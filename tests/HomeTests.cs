using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
using Xunit;

/// <summary>
/// Level select and the home screen around it: carousel, labels, panels, store, out of lives,
/// sound, music and the gradient background.
/// </summary>
public class HomeTests : GameTest
{
    /// <summary>
    /// Level n gets a highscore of 100 + n; for example, Completed(3) gives {101, 102, 103} and a
    /// TOTAL_SCORE of 306.
    /// </summary>
    void Completed(int levels)
    {
        StatsManager.LEVELS_COMPLETED = levels;
        StatsManager.LEVEL_HIGHSCORES = Enumerable.Range(1, levels).Select(level => 100 + level).ToList();
        StatsManager.TOTAL_SCORE = StatsManager.LEVEL_HIGHSCORES.Sum();
    }

    [Fact]
    public void TheCarouselShowsTheUnlockedLevelsAndSelectingOneLoadsIt()
    {
        Completed(2);
        Load(1);
        Wait(1f);

        // With two levels done, the carousel holds three entries: the two finished levels and the
        // next one, which is selected and has no score, so it shows "play" and a white moon.
        Assert.Equal(3, GameObject.Find("ScrollingPanel").transform.childCount);
        Assert.Equal("3", Find<Text>("LevelLabel").text);
        Assert.Equal("play", Find<Text>("KarmaForLevelLabel").text);
        Assert.Equal("prologue", Find<Text>("ChapterHeading").text);
        Assert.Equal(Color.white, Find<Image>("Moon").color);

        Click("Moon");
        Click("PlayLevelButton");
        Wait(0.7f);

        // Playing level 3 loads build index 4.
        Assert.Equal(4, Host.Scene);
    }

    [Fact]
    public void DraggingSnapsToTheNearestLevelAndShowsItsHighscore()
    {
        Completed(2);
        Load(1);

        // Dragging right by 140 px moves the selection back to level 2, whose score 102 comes from
        // Completed; the range allows float drift around -150.
        Host.Press(500, 500);
        Host.Frame();
        Host.Move(640, 500);
        Wait(0.1f);
        Host.Release();
        Wait(1f);

        Assert.Equal("2", Find<Text>("LevelLabel").text);
        Assert.Equal("102", Find<Text>("KarmaForLevelLabel").text);
        Assert.Equal(Find<UIManager>("UIManager").CompletedColour, Find<Image>("Moon").color);
        Assert.InRange(GameObject.Find("ScrollingPanel").GetComponent<RectTransform>().anchoredPosition.x, -151f, -149f);
    }

    [Fact]
    public void WithNoLivesSelectingALevelOpensTheOutOfLivesPanel()
    {
        StatsManager.LIVES = 0;
        Load(1);

        Click("Moon");
        Click("PlayLevelButton");
        Wait(0.7f);

        // With no lives, the scene stays at 1 and no level loads.
        Assert.Equal(1, Host.Scene);
        Assert.True(Active("OutOfLives"));
    }

    [Fact]
    public void TheHomeScreenShowsTheStatsAndItsButtonsOpenTheirPanels()
    {
        Completed(3);
        Load(1);

        // These are the launch values of 10 lives and 100 crystals, and a total of 306 = 101 + 102
        // + 103 from Completed(3); the lives timer reads under ten minutes.
        Assert.Equal("10", Find<Text>("LivesLabel").text);
        Assert.Equal("100", Find<Text>("CrystalLabel").text);
        Assert.Equal("306", Find<Text>("TotalKarmaLabel").text);
        Assert.StartsWith("9:5", Find<Text>("LivesTimeLabel").text);
        Assert.Equal(3, GameObject.Find("Stars_Default").transform.Cast<Transform>().Count(star => star.gameObject.activeSelf));

        // Typed("show") lists the buttons that are showing; SoundButton appears only while the
        // menu is open.
        Assert.DoesNotContain("SoundButton", Typed("show"));
        Click("MenuButton");
        Assert.Contains("button SoundButton", Typed("show"));
        Click("MenuButton");
        Assert.False(Active("Menu"));

        Click("Moon");
        // With three levels done, clicking the moon selects level 4.
        Assert.Equal("LEVEL 4", Find<Text>("LevelSelectedLabel").text);
        Click("MenuButton");
        Click("SoundButton");
        Assert.True(Active("SoundPanel"));
        Click("Crystal");
        Assert.Equal("CRYSTALS", Find<TextMeshProUGUI>("StoreTitle").text);
        Click("StorePanelClose");
        Assert.False(Active("StorePanel"));

        // With every level done, any star may blink, the last one too.
        Completed(LevelManager.NUMBEROFLEVELS);
        // The blinking star changes between loads, so three loads give the last star several
        // chances to light.
        bool lastStarLit = false;
        for (int run = 0; run < 3; run++)
        {
            Load(1);
            Transform stars = GameObject.Find("Stars_Default").transform;
            lastStarLit |= stars.GetChild(stars.childCount - 1).gameObject.activeSelf;
        }
        Assert.True(lastStarLit);
    }

    [Fact]
    public void LivesAreBoughtWithCrystalsAndTooFewCrystalsOpenTheStore()
    {
        StatsManager.CRYSTALS = 250;
        Load(1);
        Click("Heart");

        // 250 crystals are too few, so the store opens and the lives stay at 10.
        Click("OutOfLivesBuyWithCrystals");
        Assert.Equal("BUY CRYSTALS", Find<TextMeshProUGUI>("StoreTitle").text);
        Assert.Equal(10, StatsManager.LIVES);
        Click("StorePanelClose");
        StatsManager.CRYSTALS = 350;
        Click("OutOfLivesBuyWithCrystals");

        // With 350 crystals, the buy adds 20 lives for 300 crystals: 10 + 20 = 30 lives and 350 -
        // 300 = 50 crystals.
        Assert.Equal(30, StatsManager.LIVES);
        Assert.Equal(50, StatsManager.CRYSTALS);
        Assert.True(Active("DialogueSuccess"));
        Assert.False(Active("OutOfLives"));
        Launch();
        Assert.Equal(30, StatsManager.LIVES);
        Assert.Equal(50, StatsManager.CRYSTALS);
    }

    [Fact]
    public void TheStoreShowsPricesAndAnUnpaidPurchaseChangesNothing()
    {
        Load(1);
        Click("Crystal");
        Wait(0.1f);
        Assert.Equal("USD 1.99", Find<TextMeshProUGUI>("Cost500").text);
        Assert.Equal("USD 3.99", Find<TextMeshProUGUI>("Cost5000").text);

        // AcceptNextPurchase was not called, so each purchase is declined and the counts keep
        // their launch values.
        Click("Buy500");
        Click("Heart");
        Click("OutOfLivesBuy");
        Wait(0.1f);

        Assert.Equal("USD 0.99", Find<Text>("OutOfLivesCost").text);
        Assert.Equal(100, StatsManager.CRYSTALS);
        Assert.Equal(10, StatsManager.LIVES);
        Assert.False(Active("DialogueSuccess"));
    }

    [Theory]
    [InlineData("BuyMaxLives", 20, 0)]
    [InlineData("Buy500", 0, 500)]
    [InlineData("Buy2000", 0, 2000)]
    [InlineData("Buy5000", 0, 5000)]
    public void AnAcceptedPurchaseGrantsItsProductAndIsSaved(string button, int lives, int crystals)
    {
        Load(1);
        Click("Heart");
        Click("Crystal");
        UnityPurchasing.AcceptNextPurchase();

        Click(button);
        Wait(0.1f);

        Assert.Equal(10 + lives, StatsManager.LIVES);
        Assert.Equal(100 + crystals, StatsManager.CRYSTALS);
        Assert.True(Active("DialogueSuccess"));
        // Only the lives pack closes the out-of-lives panel; the crystal packs leave it open.
        Assert.Equal(lives == 0, Active("OutOfLives"));
        Launch();
        Assert.Equal(100 + crystals, StatsManager.CRYSTALS);
    }

    [Fact]
    public void ABoughtStarterPackIsNotOfferedAgain()
    {
        SignIn();
        Load(1);
        UnityPurchasing.AcceptNextPurchase();

        Click("StarterBuyButton");
        Wait(0.1f);

        Assert.True(StatsManager.STARTER_PROMO);
        Assert.False(Active("StarterPurchasePanel"));
        Launch();
        Load(1);
        Assert.False(Active("StarterPurchasePanel"));
    }

    [Fact]
    public void RestoringPurchasesIsNotSupportedHere()
    {
        string log = Logged(() => Click("RestorePurchasesButton"));

        Assert.Contains("Not supported on this platform", log);
    }

    [Fact]
    public void TheSoundSlidersChangeTheVolumesAndOkSavesThem()
    {
        Load(1);
        Wait(0.5f);
        Click("MenuButton");
        Click("SoundButton");
        Assert.Equal(1f, Find<Slider>("BGMSlider").value);

        Typed("slide BGMSlider 0.3");
        Typed("slide SFXSlider 0.6");

        Assert.Equal(0.3f, Find<AudioSource>("AudioSource").volume);
        Assert.Equal(0.6f, AudioScript.SFX_LEVEL);
        Click("SoundPanelClose");
        // SoundPanelClose discards the change, so reopening shows BGM_LEVEL still at 1.
        Click("SoundButton");
        Assert.Equal(1f, AudioScript.BGM_LEVEL);
        Typed("slide BGMSlider 0.3");
        Click("SoundOkButton");
        Assert.False(Active("SoundPanel"));
        Launch();
        // OK saved the 0.3, so it survives the relaunch and is applied to the music source.
        Assert.Equal(0.3f, AudioScript.BGM_LEVEL);
        Assert.Equal(0.3f, Find<AudioSource>("AudioSource").volume);
    }

    [Fact]
    public void ASceneChangeFadesThenLoadsAndTheMusicFollowsTheChapter()
    {
        AudioSource music = Find<AudioSource>("AudioSource");
        AudioScript audioScript = Find<AudioScript>("AudioSource");
        // The scene index is set directly, not through Load, so the test can check the fade's
        // stages instead of waiting through it.
        LevelManager.SCENE_INDEX_TO_CHANGE = 22;
        Find<LevelManager>("Level Manager").SelectLevel();
        Assert.Contains("FadeIn", Find<Animator>("FadeOutPanel").triggers);

        // At 0.4 s the old scene is still loaded while the music fades; by 0.6 s scene 22 is
        // loaded with clip 2, and by 1.2 s the volume is back at 1.
        Wait(0.4f);
        Assert.Equal(0, Host.Scene);
        Assert.InRange(music.volume, 0f, 0.3f);
        Wait(0.2f);
        Assert.Equal(22, Host.Scene);
        Assert.Same(audioScript.clips[2], music.clip);
        Wait(0.6f);
        Assert.Equal(1f, music.volume);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void TheGradientCameraFadesToTheChaptersColour()
    {
        // Twenty-five completed levels put the selection in chapter I.
        Completed(25);
        Load(1);
        Wait(1.5f);

        Camera gradientCamera = Find<Camera>("Gradient Cam");
        // The gradient camera renders one depth below the main camera, which clears only depth, so
        // the gradient shows behind the scene.
        Assert.Equal(Find<Camera>("Main Camera").depth - 1, gradientCamera.depth);
        Assert.Equal(CameraClearFlags.Depth, Find<Camera>("Main Camera").clearFlags);
        Assert.Equal("chapter I", Find<Text>("ChapterHeading").text);
        Color[] colors = Find<MeshFilter>("Gradient Plane").mesh.colors;
        Assert.Equal(new Color(0.4627451f, 0.3529412f, 0.627451f), colors[3]);
        // Mesh vertices 2 and 3 share the chapter's colour.
        Assert.Equal(colors[3], colors[2]);
    }
}
