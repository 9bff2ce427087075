/*
 * Checks the start screen: where Play and Start lead depending on tutorial progress and score, how
 * sign-in changes the screen, and how lives, crystals and the life timer are saved and read back
 * across launches. Values are written through the static StatsManager fields and DataManager.Save,
 * and Launch is then used to check what a later run reads.
 */
using System;
using System.IO;
using GameSparks.Core;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start screen: routing, Facebook sign-in and the profile kept on the device.
/// </summary>
public class StartTests : GameTest
{
    [Fact]
    public void PlayOnAFreshInstallStartsTheFirstTutorial()
    {
        Click("PlayButton");
        Wait(0.7f);

        Assert.Equal(2, Host.Scene);
        Assert.Empty(Debug.exceptions);
    }

    [Theory]
    [InlineData(1, 0, 3)]
    [InlineData(2, 0, 4)]
    [InlineData(3, 0, 1)]
    [InlineData(4, 0, 1)]
    [InlineData(0, 300, 1)]
    public void PlayRoutesByTutorialStepAndTotalScore(int firstTime, int totalScore, int scene)
    {
        // FIRST_TIME values 1 and 2 lead to scenes 3 and 4, and values 3 and 4 lead to scene 1. A
        // total score of 300 skips the tutorials altogether and marks them done by setting
        // FIRST_TIME to 4.
        PlayerPrefs.SetInt("FIRST_TIME", firstTime);
        StatsManager.TOTAL_SCORE = totalScore;

        Click("PlayButton");
        Wait(0.7f);

        Assert.Equal(scene, Host.Scene);
        if (totalScore >= 300)
            Assert.Equal(4, PlayerPrefs.GetInt("FIRST_TIME"));
    }

    [Fact]
    public void HandleStartSceneGoesToTheTutorialOnTheFirstRunOnly()
    {
        Click("StartButton");
        Wait(0.7f);
        Assert.Equal(2, Host.Scene);

        // After Launch it is no longer the first run, so Start goes to scene 1.
        Launch();
        Click("StartButton");
        Wait(0.7f);
        Assert.Equal(1, Host.Scene);
    }

    [Fact]
    public void OnlyAShownButtonThatIsNotGreyedOutCanBePressed()
    {
        Click("FacebookLoginButton");
        // While sign-in is under way, Play is greyed out and the scene stays at 0. A method name
        // is not a button, so the typed click leaves the lives unchanged.
        string answer = Typed("click PlayButton");
        Wait(0.7f);

        Assert.Contains("can't be pressed", answer);
        Assert.Equal(0, Host.Scene);
        Assert.Contains("no button", Typed("click StatsManager AddLives 500"));
        Assert.Equal(10, StatsManager.LIVES);
    }

    [Fact]
    public void FacebookSignInShowsTheNameAndALaterRunSignsInByItself()
    {
        SignIn();

        Assert.True(GS.Authenticated);
        Assert.Equal("ADA LOVELACE", Find<Text>("ConnectedNameLabel").text);
        Assert.False(Active("FacebookLoginButton"));
        // Signing in takes the crystals to 600. A later Launch signs in again without a click.
        Assert.Equal(600, StatsManager.CRYSTALS);

        Launch();

        Assert.True(GS.Authenticated);
        Assert.True(FB.IsLoggedIn);
        Assert.Equal("ADA LOVELACE", Find<Text>("ConnectedNameLabel").text);
        Assert.Equal(600, StatsManager.CRYSTALS);
    }

    [Fact]
    public void AFailedFacebookLoginRestoresTheStartScreen()
    {
        FB.FailNextLogin();

        SignIn();

        Assert.False(GS.Authenticated);
        Assert.True(Find<Button>("FacebookLoginButton").interactable);
        Assert.True(Find<Button>("PlayButton").interactable);
        Assert.False(Active("LoadingHolder"));
        Assert.False(Active("ConnectedHolder"));
    }

    [Fact]
    public void ANewPlayerGetsTenLivesAndAHundredCrystalsThatAreReadBackLater()
    {
        Assert.Equal(10, StatsManager.LIVES);
        Assert.Equal(100, StatsManager.CRYSTALS);
        // The profile file is written at once, and the life timer starts at about ten minutes.
        Assert.True(File.Exists(Path.Combine(folder, "playerInfo.dat")));
        Assert.InRange(StatsManager.REMAINING_TIME.TotalMinutes, 9.9, 10);

        StatsManager.CRYSTALS = 42;
        Find<DataManager>("DataManager").Save();
        Launch();

        Assert.Equal(42, StatsManager.CRYSTALS);
        Assert.Equal(10, StatsManager.LIVES);
    }

    [Fact]
    public void OneLifeComesBackEveryTenMinutesUpToTwenty()
    {
        StatsManager.LIVES = 5;
        StatsManager.CHANGE_LIFE_TIMESTAMP = DateTime.UtcNow - TimeSpan.FromMinutes(25);
        Find<DataManager>("DataManager").Save();
        Launch();

        // 25 minutes give floor(25 / 10) = 2 lives, so 5 becomes 7, with 30 − 25 = 5 minutes left.
        // Ten hours would give 60 lives, capped at MAX_LIVES.
        Assert.Equal(7, StatsManager.LIVES);
        Assert.InRange(StatsManager.REMAINING_TIME.TotalMinutes, 4.9, 5.1);

        StatsManager.CHANGE_LIFE_TIMESTAMP = DateTime.UtcNow - TimeSpan.FromHours(10);
        Find<DataManager>("DataManager").Save();
        Launch();

        Assert.Equal(StatsManager.MAX_LIVES, StatsManager.LIVES);
    }

    [Fact]
    public void LosingALifeAtFullLivesStartsTheTimer()
    {
        StatsManager statsManager = Find<StatsManager>("StatsManager");
        StatsManager.LIVES = StatsManager.MAX_LIVES;
        StatsManager.CHANGE_LIFE_TIMESTAMP = DateTime.UtcNow - TimeSpan.FromDays(1);

        // The timestamp is a day old, yet losing a life at full lives restarts the timer at ten
        // minutes, so the old timestamp adds no lives back.
        statsManager.AddLives(-1);
        Wait(0.1f);

        Assert.Equal(19, StatsManager.LIVES);
        Assert.InRange(StatsManager.REMAINING_TIME.TotalMinutes, 9.9, 10);
    }
}
