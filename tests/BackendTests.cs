using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

/// <summary>
/// What goes through the backend and Facebook: sync, daily reward, promotions, leaderboards,
/// sharing.
/// </summary>
public class BackendTests : GameTest
{
    // The record the backend keeps for the signed-in player, as LOAD_PLAYER answers it.
    static PlayerDataCopy BackendRecord()
    {
        string stored = null;
        // stored stays null until this callback runs, which is why a frame is stepped before the
        // JSON is parsed; the record sits as a JSON string under player_Data, then playerDATA.
        new LogEventRequest().SetEventKey("LOAD_PLAYER").Send(r => stored = r.ScriptData.GetGSData("player_Data").GetString("playerDATA"));
        Host.Frame();
        return JsonUtility.FromJson<PlayerDataCopy>(stored);
    }

    static void StoreOnBackend(int totalScore, int levels, List<int> highscores, int crystals)
    {
        var record = new PlayerDataCopy { TOTAL_SCORE = totalScore, LEVELS_COMPLETED = levels, LEVEL_HIGHSCORES = highscores, CRYSTALS = crystals };
        new LogEventRequest().SetEventKey("SAVE_PLAYER").SetEventAttribute("DATA", JsonUtility.ToJson(record)).Send(r => { });
        Host.Frame();
    }

    /// <summary>
    /// JsonUtility maps public fields by name, so these names must match the keys of the backend's
    /// record; keys it does not find leave their fields at zero or null.
    /// </summary>
    class PlayerDataCopy
    {
        public int TOTAL_SCORE, LEVELS_COMPLETED, CRYSTALS;
        public List<int> LEVEL_HIGHSCORES;
    }

    [Fact]
    public void SavingWhenSignedInStoresTheRecordAndTheScoreOnTheBackend()
    {
        SignIn();
        StatsManager.LEVELS_COMPLETED = 1;
        StatsManager.LEVEL_HIGHSCORES.Add(80);
        StatsManager.TOTAL_SCORE = 80;

        Find<DataManager>("DataManager").Save();
        Wait(0.1f);

        PlayerDataCopy record = BackendRecord();
        Assert.Equal(80, record.TOTAL_SCORE);
        Assert.Equal(new List<int> { 80 }, record.LEVEL_HIGHSCORES);
        // 600 rather than the launch count of 100, because signing in has already raised the
        // crystals by the time Save runs.
        Assert.Equal(600, record.CRYSTALS);
        Load(1);
        Click("MenuButton");
        Click("WorldLeaderboardButton");
        Wait(0.1f);
        // The first world row shows the posted score in its first child, here 80 from the saved
        // TOTAL_SCORE.
        Assert.Equal("80", GameObject.Find("WorldContent").transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
    }

    [Fact]
    public void LoadingOnANewDeviceTakesTheBackendsHigherProgressAndItsCrystals()
    {
        SignIn();
        StoreOnBackend(300, 3, new List<int> { 100, 100, 100 }, 2000);
        // With FIRST_TIME_LOGIN cleared, LoadData is expected to take the backend's crystals,
        // 2000, as well as its higher progress of 300 points over 3 levels.
        PlayerPrefs.SetInt("FIRST_TIME_LOGIN", 0);

        Find<DatabaseManager>("DatabaseManager").LoadData();
        Wait(0.1f);

        Assert.Equal(300, StatsManager.TOTAL_SCORE);
        Assert.Equal(3, StatsManager.LEVELS_COMPLETED);
        Assert.Equal(3, StatsManager.LEVEL_HIGHSCORES.Count);
        Assert.Equal(2000, StatsManager.CRYSTALS);
    }

    [Fact]
    public void LoadingKeepsTheDevicesHigherProgressAndCrystalsAfterTheFirstLogin()
    {
        SignIn();
        StoreOnBackend(50, 1, new List<int> { 50 }, 2000);
        StatsManager.TOTAL_SCORE = 180;
        StatsManager.LEVELS_COMPLETED = 2;
        StatsManager.LEVEL_HIGHSCORES = new List<int> { 90, 90 };
        StatsManager.CRYSTALS = 7;
        Find<DataManager>("DataManager").Save();
        Wait(0.1f);
        // Save has just overwritten the backend, so the lower record is written back to make
        // LoadData compare device 180/2 against backend 50/1.
        StoreOnBackend(50, 1, new List<int> { 50 }, 2000);

        Find<DatabaseManager>("DatabaseManager").LoadData();
        Wait(0.1f);

        Assert.Equal(180, StatsManager.TOTAL_SCORE);
        Assert.Equal(2, StatsManager.LEVELS_COMPLETED);
        Assert.Equal(new List<int> { 90, 90 }, StatsManager.LEVEL_HIGHSCORES);
        Assert.Equal(7, StatsManager.CRYSTALS);

        // The same number of levels: each level keeps its higher score.
        StoreOnBackend(50, 2, new List<int> { 50, 95 }, 2000);
        Find<DatabaseManager>("DatabaseManager").LoadData();
        Wait(0.1f);
        // Traced per level: level 1 keeps max(90, 50) = 90 and level 2 takes max(90, 95) = 95.
        Assert.Equal(new List<int> { 90, 95 }, StatsManager.LEVEL_HIGHSCORES);
    }

    [Fact]
    public void ABackendErrorIsLoggedAndChangesNothing()
    {
        // No SignIn here, so the load fails, the crystals stay at the launch value of 100 and GS
        // stays unauthenticated.
        string log = Logged(() =>
        {
            Find<DatabaseManager>("DatabaseManager").LoadData();
            Wait(0.1f);
        });

        Assert.Contains("Error loading player data", log);
        Assert.Equal(100, StatsManager.CRYSTALS);
        Assert.False(GS.Authenticated);
    }

    [Fact]
    public void TheDailyRewardCountsDownThenGivesCrystalsAndStampsAgain()
    {
        SignIn();
        Load(1);
        // Right after the reward is stamped, the counter shows just under four hours left.
        Assert.StartsWith("3:59:", Find<Text>("RewardCounterLabel").text);

        // Moving the backend clock ahead by four hours makes the stamp expire, so the next
        // GetDRTimeStamp grants the reward.
        GS.clockOffset = TimeSpan.FromHours(4);
        Find<DailyRewardManager>("UIManager").GetDRTimeStamp();
        Wait(0.1f);

        // The reward is taken from the signed-in base of 600; for example, 623 crystals gives 23,
        // which must fall within 1 to 49.
        int reward = StatsManager.CRYSTALS - 600;
        Assert.InRange(reward, 1, 49);
        Assert.True(Active("DailyRewardPanel"));
        Assert.Equal(reward + " CRYSTALS", Find<DailyRewardManager>("UIManager").amountRewardedLabel.text);
        Assert.StartsWith("3:59:", Find<Text>("RewardCounterLabel").text);
        // Launch resets the statics to their launch values and reloads from saved data, so the
        // crystal check passing afterwards shows the reward was stored.
        Launch();
        Assert.Equal(600 + reward, StatsManager.CRYSTALS);
    }

    [Fact]
    public void FourTapsUnwrapTheGiftAndASignedOutPlayerIsAskedToSignIn()
    {
        Load(1);
        GameObject.Find("Canvas").transform.Find("DailyRewardPanel").gameObject.SetActive(true);

        // Three taps leave the gift showing; only the fourth opens it.
        for (int i = 0; i < 3; i++)
            Click("GiftBox");
        Assert.True(Active("GiftBox"));
        Click("GiftBox");

        Assert.False(Active("GiftBox"));
        Assert.True(Active("RewardContainer"));
        Click("ExitButton");
        Assert.False(Active("DailyRewardPanel"));
        // The player never signed in, so the sign-in prompt panel opens in place of the rewards.
        Click("FacebookLoginRecButton");
        Assert.True(Active("ShowRewardsNotLoginPanel"));
    }

    [Fact]
    public void AConnectedPlayerIsOfferedTheStarterPackThenTheBackendsOffer()
    {
        SignIn();
        Load(1);
        Assert.True(Active("StarterPurchasePanel"));
        Assert.False(Active("PromoPanel"));

        // Marking the starter pack as bought and storing promo offer 2 makes the reload show the
        // backend's offer in its place.
        StatsManager.STARTER_PROMO = true;
        GS.StorePromoOffer(2);
        Load(1);

        Assert.False(Active("StarterPurchasePanel"));
        Assert.Equal("x5 TIME CRYSTALS", Find<Text>("Desc").text);
        Assert.Equal("$0.99", Find<Text>("Price").text);
    }

    [Fact]
    public void TheWorldLeaderboardAsksASignedOutPlayerToSignInThenListsThePlayerInRed()
    {
        Load(1);
        Assert.Null(GameObject.Find("Rank"));
        Click("MenuButton");
        Click("WorldLeaderboardButton");
        // A signed-out player gets the connect panel and not the leaderboard.
        Assert.True(Active("FacebookRewardPanel_X"));
        Assert.False(Active("LeaderboardWorldPanel"));

        Click("ConnectButton");
        Wait(1f);
        // Collecting starts the fade, and the 0.7 s wait matches the wait that Load uses for a
        // scene change.
        Click("CollectButton");
        Assert.Contains("FadeIn", Find<Animator>("FadeOutPanel").triggers);
        Wait(0.7f);
        Click("MenuButton");
        Click("WorldLeaderboardButton");
        Wait(0.1f);

        // In the player's row, child 0 is coloured red, child 1 holds the name with the score "0"
        // beneath it, and child 2 holds the rank.
        Transform row = GameObject.Find("WorldContent").transform.GetChild(0);
        Assert.Equal("1.", row.GetChild(2).GetComponent<Text>().text);
        Assert.Equal("Ada Lovelace", row.GetChild(1).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("0", row.GetChild(1).GetChild(0).GetComponent<Text>().text);
        Assert.Equal(Color.red, row.GetChild(0).GetComponent<Text>().color);
    }

    [Fact]
    public void TheFriendsLeaderboardListsThePostedScoreAndSendsAnInvite()
    {
        SignIn();
        StatsManager.LEVELS_COMPLETED = 2;
        // LEVEL_HIGHSCORES is empty at launch, so this makes it {90, 90}.
        StatsManager.LEVEL_HIGHSCORES.AddRange(new[] { 90, 90 });
        Find<DataManager>("DataManager").Save();
        Load(1);

        Click("MenuButton");
        Click("FriendsLeaderboardButton");
        Wait(0.1f);

        Transform row = GameObject.Find("FriendContent").transform.GetChild(0);
        // The first column reads 2, which matches LEVELS_COMPLETED and not the 180 total of the
        // two scores.
        Assert.Equal("2", row.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("Ada Lovelace", row.GetChild(1).GetComponent<Text>().text);
        Assert.Equal("1.", row.GetChild(2).GetComponent<Text>().text);

        string log = Logged(() =>
        {
            Click("InviteButton");
            Wait(0.1f);
        });
        // The invite is only checked through what it logs.
        Assert.Contains("request", log);
    }
}
