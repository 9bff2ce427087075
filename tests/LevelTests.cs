/*
 * Drives whole levels through simulated touches, keys and waits, then asserts on the scene objects
 * and on the static StatsManager, StageManager and Player flags the game shares. Play seeds a
 * profile with every earlier level cleared before loading a level's scene, and each test then
 * moves the player, kids or bullets and checks what changed. Player and Bullets look objects up
 * afresh on each call, so they track objects that a reload replaces. Several tests depend on the
 * order of their steps, because a game over, a power-up or a scene change alters what later clicks
 * can reach.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Playing a level: moving, bullets, kids and the portal, winning, losing, power-ups and the
/// tutorials.
/// </summary>
public class LevelTests : GameTest
{
    // Level N (scene N+1) with every level before it cleared.
    static void Play(int level)
    {
        // Level N is scene N + 1, so Play(5) loads scene 6, which the game-over replay check
        // expects.
        StatsManager.LEVELS_COMPLETED = level - 1;
        // Every earlier level gets a score of 50; for level 5 that is four scores totalling 200,
        // the base of the TOTAL_SCORE check in the portal test. Level 1 gets an empty list.
        StatsManager.LEVEL_HIGHSCORES = Enumerable.Repeat(50, level - 1).ToList();
        Load(level + 1);
        Wait(0.1f);
    }

    static Transform Player
    {
        get { return GameObject.Find("Player").transform; }
    }

    static Transform[] Bullets()
    {
        return GameObject.FindGameObjectsWithTag("Bullet").Select(b => b.transform).ToArray();
    }

    // Walks up from under the enemy into its first bullet.
    static void WalkIntoTheBullet()
    {
        Player.position = new Vector3(3, 0, 0);
        // The press gets a frame of its own before the drag, so that press and drag land in
        // separate frames.
        Host.Press(100, 100);
        Host.Frame();
        Host.Move(100, 200);
        Wait(0.5f);
        Host.Release();
        // The extra wait after release gives the hit time to end the game or use up the shield.
        Wait(1.2f);
    }

    // A double tap opens the abilities; the button buys one.
    static void BuyPowerUp(string button)
    {
        DoubleTap();
        Click(button);
    }

    [Fact]
    public void ThePlayerMovesAndSpendsEnergyOnlyWhileTheJoystickIsHeld()
    {
        Play(5);

        Hold(0.4f);
        float x = Player.position.x;
        float energy = Find<Slider>("EnergyBar").value;
        float time = Find<TimeLabel>("TimeLabel").GetTime();
        ParticleSystem particles = GameObject.Find("KidParticle(Clone)").GetComponent<ParticleSystem>();
        float particleTime = particles.time;
        Wait(3f);

        // While held, the player moves to about x = 2 and the energy bar drops a little below
        // full. After release the position and energy stay fixed for three seconds, but the time
        // label keeps counting and gains those three seconds.
        Assert.InRange(x, 1.5f, 2.5f);
        Assert.InRange(energy, 0.9f, 0.99f);
        Assert.InRange(time, 0.3f, 0.5f);
        Assert.Equal(x, Player.position.x);
        Assert.Equal(energy, Find<Slider>("EnergyBar").value);
        Assert.Equal(time + 3f, Find<TimeLabel>("TimeLabel").GetTime(), 1);
        Assert.True(particles != null && particles.isPaused);
        Assert.Equal(particleTime, particles.time);
        // Holding again with a different offset makes the particle go away; Unity's overloaded ==
        // reports a destroyed component as null.
        Hold(1f, 0, 100);
        Assert.True(particles == null);
        Assert.False(Player.GetComponent<Player>().GODMODE);
        // The G key switches GODMODE on.
        Host.Key(KeyCode.G);
        Host.Frame();
        Assert.True(Player.GetComponent<Player>().GODMODE);
    }

    [Fact]
    public void BulletsAdvanceOnlyWhileTheJoystickIsHeld()
    {
        Play(5);
        GameObject.Find("Enemy").GetComponent<Enemy>().LONG_BULLET = true;
        Host.Press(100, 100);
        Wait(0.5f);
        Transform bullet = Bullets().Single();
        Vector3 start = bullet.position;
        // Pressing alone does not move the bullet; it stays at start for half a second.
        Wait(0.5f);
        Assert.Equal(start, bullet.position);

        Host.Move(100, 200);
        Wait(0.25f);
        Host.Release();
        Wait(0.1f);
        Vector3 moved = bullet.position;
        Wait(0.5f);

        // During 0.25 s of drag the bullet falls straight down by 0.3 to 0.7 units with x
        // unchanged to three decimals, then stays still after release. LONG_BULLET shows as an x
        // scale near 1.5.
        Assert.Equal(start.x, moved.x, 3);
        Assert.InRange(start.y - moved.y, 0.3f, 0.7f);
        Assert.Equal(moved, bullet.position);
        Assert.InRange(bullet.localScale.x, 1.3f, 1.7f);
    }

    [Fact]
    public void AStalkingEnemyAimsAtThePlayerAndItsBulletsRunOnRealTime()
    {
        Play(9);

        Host.Press(100, 100);
        Wait(0.5f);

        // Only the bullet below the enemy is expected to move; the one at (3, 3, 0) must still sit
        // exactly where it spawned.
        Assert.Equal(135f, GameObject.Find("StalkingEnemy").transform.localEulerAngles.z, 2);
        Transform bullet = Bullets().Single(b => b.position.y < 0);
        Assert.InRange(Vector3.Distance(new Vector3(3, -3, 0), bullet.position), 0.5f, 1.2f);
        Assert.Equal(new Vector3(3, 3, 0), Bullets().Single(b => b.position.y > 0).position);
    }

    [Fact]
    public void WalkingIntoATeleportCarriesThePlayerToItsPartner()
    {
        Play(6);

        Hold(0.6f, 100, 0);

        // Holding right for 0.6 s ends at x = 6 with y between -3.6 and -3, where walking alone
        // would not reach.
        Assert.Equal(6f, Player.position.x, 3);
        Assert.InRange(Player.position.y, -3.6f, -3f);
    }

    [Fact]
    public void AFollowingKidMovesOnlyWhileTheJoystickIsHeldAndCanTakeTheShield()
    {
        Play(7);
        Transform kid = GameObject.Find("Kid").transform;
        Wait(0.5f);
        Assert.Equal(new Vector3(-2, 0, 0), kid.position);

        Hold(0.4f, 100, 0);
        Vector3 followed = kid.position;
        Wait(0.5f);

        // The kid starts at (-2, 0, 0), ends about two units further on and within two units of
        // the player, and then stays put once the joystick is released.
        Assert.InRange(Vector3.Distance(new Vector3(-2, 0, 0), followed), 1.7f, 2.2f);
        Assert.True(Vector3.Distance(followed, Player.position) < 2f);
        Assert.Equal(followed, kid.position);

        BuyPowerUp("ShieldButton");
        // The only bullet is put on the kid, so the kid's hit uses up the shield and the game does
        // not freeze. A later double tap opens the abilities again.
        Bullets().Single().position = kid.position;
        Wait(0.1f);
        Assert.False(global::Player.HAS_SHIELD);
        Assert.False(StageManager.GAME_FREEZE);
        DoubleTap();
        Assert.True(Active("AbilitiesPanel"));
    }

    [Fact]
    public void ATriangleTakesTheShieldOnceThenEndsTheGame()
    {
        Play(8);
        BuyPowerUp("ShieldButton");

        // The first hold into the triangle uses up the shield. The second hold ends the game and
        // takes one of the ten starting lives.
        Hold(1f, 100, 0);
        Assert.False(global::Player.HAS_SHIELD);
        Assert.False(StageManager.GAME_FREEZE);

        Hold(0.5f, 100, 200);
        Wait(1.2f);
        Assert.Equal(9, StatsManager.LIVES);
        Assert.True(Active("GameOverPanel"));
    }

    [Fact]
    public void GatheringTheKidsOpensThePortalAndFinishingSavesTheScore()
    {
        Play(5);

        Hold(1.4f);
        Wait(0.6f);

        float time = Find<TimeLabel>("TimeLabel").GetTime();
        // Score is floor(102 × 0.981^time). For time = 2: 0.981² = 0.962361, × 102 = 98.16, so 98.
        int score = Mathf.FloorToInt(102 * Mathf.Pow(0.981f, time));
        Assert.Contains("0", Find<Animator>("Portal").triggers);
        Assert.Equal(5, StatsManager.LEVELS_COMPLETED);
        Assert.Equal(score, StatsManager.LEVEL_HIGHSCORES[4]);
        // 200 is the four seeded scores of 50 that Play(5) writes.
        Assert.Equal(200 + score, StatsManager.TOTAL_SCORE);
        // A first clear takes crystals from the starting 100 to 110.
        Assert.Equal(110, StatsManager.CRYSTALS);
        Wait(1.5f);
        Assert.Equal(score.ToString(), Find<Text>("KarmaText").text);
        Assert.True(Active("FirstTimeReward"));
        Assert.True(Find<Button>("NextButton").interactable);

        Click("NextButton");
        Wait(0.7f);
        // Next goes from scene 6 to scene 7, the next level.
        Assert.Equal(7, Host.Scene);
    }

    [Fact]
    public void AReplayKeepsTheBetterHighscoreAndGivesNoCrystals()
    {
        StatsManager statsManager = Find<StatsManager>("StatsManager");
        StatsManager.LEVELS_COMPLETED = 2;
        StatsManager.LEVEL_HIGHSCORES = new System.Collections.Generic.List<int> { 60, 70 };

        // 40 is below the stored 60, so level 1 keeps 60, while 90 replaces 70. The total is 60 +
        // 90 = 150. Neither call is a first clear, so crystals stay at 100 and LEVELS_COMPLETED
        // stays at 2.
        statsManager.SaveLevelHighscore(1, 40);
        statsManager.SaveLevelHighscore(2, 90);

        Assert.Equal(new[] { 60, 90 }, StatsManager.LEVEL_HIGHSCORES);
        Assert.Equal(150, StatsManager.TOTAL_SCORE);
        Assert.Equal(100, StatsManager.CRYSTALS);
        Assert.Equal(2, StatsManager.LEVELS_COMPLETED);
    }

    [Fact]
    public void ThePortalStaysShutWhileAKidIsMissing()
    {
        Play(5);
        // The moves are the same as in the winning test, so only the removed kid explains why no
        // win follows and LEVELS_COMPLETED stays at the 4 that Play set.
        Object.Destroy(GameObject.Find("Kid 1"));

        Hold(1.4f);
        Wait(0.6f);

        Assert.False(Active("WinPanel"));
        Assert.Equal(4, StatsManager.LEVELS_COMPLETED);
    }

    [Fact]
    public void TutorialsMoveOnToTheNextTutorialAndTheLastOneGoesHome()
    {
        // Scenes 2, 3 and 4 are tutorials. Clearing the first goes to scene 3 and sets FIRST_TIME
        // to 1, and clearing the last returns to scene 1 with three highscores recorded.
        Load(2);
        Hold(1.4f);
        Wait(1.2f);
        Assert.Equal(3, Host.Scene);
        Assert.Equal(1, PlayerPrefs.GetInt("FIRST_TIME"));

        Hold(1.4f);
        Wait(1.2f);
        Hold(1.4f);
        Wait(1.2f);
        Assert.Equal(1, Host.Scene);
        Assert.Equal(3, StatsManager.LEVEL_HIGHSCORES.Count);
        Assert.Empty(Debug.exceptions);
    }

    [Fact]
    public void ABulletEndsTheGameOnceAndCostsALife()
    {
        Play(5);
        WalkIntoTheBullet();

        Assert.Equal(9, StatsManager.LIVES);
        Assert.True(Active("GameOverPanel"));
        Assert.Equal("LEVEL 5", Find<Text>("GameOverLevelLabel").text);
        Assert.Equal("9", Find<Text>("LivesLeftLabel").text);
        // A second GameOver call must not take another life.
        Find<Player>("Player").GameOver(false);
        Assert.Equal(9, StatsManager.LIVES);

        Click("GameOverReplayButton");
        Wait(0.7f);
        Assert.Equal(6, Host.Scene);
        Assert.False(Active("GameOverPanel"));
    }

    [Fact]
    public void RunningOutOfEnergyEndsTheGameAndWithNoLivesReplayOffersLives()
    {
        StatsManager.LIVES = 1;
        Play(5);
        // A high drain constant empties the energy within 0.3 s of holding, which ends the game.
        Find<Player>("Player").energyReductionConstant = 20f;

        Hold(0.3f);
        Wait(1.2f);

        Assert.Equal(0, StatsManager.LIVES);
        Click("GameOverReplayButton");
        // With no lives left, Replay opens OutOfLives instead of reloading the level.
        Assert.True(Active("OutOfLives"));
        Click("GameOverHomeButton");
        Wait(0.7f);
        Assert.Equal(1, Host.Scene);
    }

    [Fact]
    public void ATutorialRestartsInsteadOfShowingGameOver()
    {
        Load(2);
        Player player = Find<Player>("Player");
        // In a tutorial, game over reloads scene 2 without costing a life. The old player object
        // is destroyed and GAME_FREEZE is cleared.
        player.GameOver(true);
        Wait(1.7f);

        Assert.Equal(2, Host.Scene);
        Assert.True(player == null);
        Assert.False(StageManager.GAME_FREEZE);
        Assert.Equal(10, StatsManager.LIVES);
        Assert.Empty(Debug.exceptions);
    }

    [Fact]
    public void AShieldTakesOneHitInstead()
    {
        Play(5);
        BuyPowerUp("ShieldButton");
        WalkIntoTheBullet();

        Assert.False(StageManager.GAME_FREEZE);
        Assert.False(global::Player.HAS_SHIELD);
        Assert.False(Active("ShieldPanel"));
        // The shield absorbs the hit, removes the bullet and leaves the ten lives and the game
        // running.
        Assert.Empty(Bullets());
        Assert.Equal(10, StatsManager.LIVES);
    }

    [Fact]
    public void APowerUpCostsFiftyCrystalsAndLocksTheAbilitiesUntilItsCountdownEnds()
    {
        Play(5);
        Hold(0.5f, 100, 0);
        // The energy drained by half a second of walking, used as the yardstick for the power-up.
        float drained = 1f - Find<Slider>("EnergyBar").value;

        BuyPowerUp("EnergyButton");
        Assert.False(Active("AbilitiesPanel"));
        Assert.Equal(50, StatsManager.CRYSTALS);
        // The energy power-up takes 100 crystals down to 50 and the remaining power-ups from three
        // to two. While it lasts, walking drains no energy and the abilities stay locked.
        Assert.Equal(2, StageManager.POWER_UPS_REMAINING);
        Hold(0.5f, 100, 0);
        Assert.Equal(1f - drained, Find<Slider>("EnergyBar").value, 4);
        DoubleTap();
        Assert.False(Active("AbilitiesPanel"));

        // The countdown runs on the wall clock.
        System.Threading.Thread.Sleep(11100);
        Host.Frame();
        Assert.False(Active("EnergyPanel"));
        float before = Find<Slider>("EnergyBar").value;
        Hold(0.5f, 100, 0);
        // After 11.1 s and one frame the power-up has ended, so the same walk drains the same
        // amount again and the abilities open.
        Assert.Equal(drained, before - Find<Slider>("EnergyBar").value, 2);
        DoubleTap();
        Assert.True(Active("AbilitiesPanel"));
        // After Launch, the 50 crystals are still there.
        Launch();
        Assert.Equal(50, StatsManager.CRYSTALS);
    }

    [Fact]
    public void TooFewCrystalsOpenTheStoreAndNoPowerUpIsLeftAfterThree()
    {
        StatsManager.CRYSTALS = 40;
        Play(5);

        BuyPowerUp("ShieldButton");

        Assert.False(Active("AbilitiesPanel"));
        // 40 crystals cannot pay the 50 cost, so the store opens and nothing is charged or
        // granted.
        Assert.True(Active("StorePanel"));
        Assert.Equal("BUY CRYSTALS", Find<TMPro.TextMeshProUGUI>("StoreTitle").text);
        Assert.Equal(40, StatsManager.CRYSTALS);
        Assert.False(global::Player.HAS_SHIELD);

        Click("StorePanelClose");
        StatsManager.CRYSTALS = 100;
        // With no power-ups left, a purchase does nothing: crystals and the bullet speed
        // multiplier stay unchanged and the panel stays open.
        StageManager.POWER_UPS_REMAINING = 0;
        BuyPowerUp("SlowTimeButton");
        Assert.Equal(100, StatsManager.CRYSTALS);
        Assert.Equal(1f, StageManager.BULLET_SPEED_MULTIPLIER);
        Assert.True(Active("AbilitiesPanel"));
    }

    [Fact]
    public void TheTutorialPanelsFollowTheFirstTouchAndTheAbilities()
    {
        Load(2);
        DoubleTap();
        // In the first tutorial, a double tap plays the tutorial panel's Enter1 trigger instead of
        // opening the abilities.
        Assert.Equal("Enter1", Find<Animator>("TutPanel").triggers[0]);
        Assert.False(Active("AbilitiesPanel"));

        Load(3);
        // The second tutorial's Next button steps from TutStep1 to TutStep2, and a second press
        // hides the panel.
        Click("TutNextButton");
        Assert.False(Active("TutStep1"));
        Assert.True(Active("TutStep2"));
        Click("TutNextButton");
        Assert.False(Active("TutPanel"));

        Load(4);
        DoubleTap();
        Assert.True(Active("AbilitiesPanel"));
        Assert.False(Active("TutPanel"));
    }

    [Fact]
    public void SharingAFirstClearAddsTenCrystalsOnceAndAReplayOffersNoShare()
    {
        SignIn();
        Play(5);
        Hold(1.4f);
        Wait(2f);
        int crystals = StatsManager.CRYSTALS;

        // Sharing adds ten crystals once and removes the share button, which the typed click then
        // reports as missing.
        Click("ShareButton");
        Wait(0.1f);

        Assert.Equal(crystals + 10, StatsManager.CRYSTALS);
        Assert.False(Active("FirstTimeReward"));
        Assert.Contains("no button", Typed("click ShareButton"));

        Click("ReplayButton");
        Wait(0.8f);
        Hold(1.4f);
        Wait(2f);
        Assert.True(Active("WinPanel"));
        // A replayed win shows no share button, and after Launch the crystal count is unchanged.
        Assert.False(Active("ShareButton"));
        Launch();
        Assert.Equal(crystals + 10, StatsManager.CRYSTALS);
    }
}
