/*
 * Builds each scene's object tree in code. Register hands Host one builder per build index. Each
 * builder creates named objects, adds components, sets their fields and wires button OnClick lists
 * to script methods. Helpers at the end do the repeated work: Make creates and parents, Off
 * deactivates and returns the same object so calls chain, OnClick adds a listening Button, Close
 * adds a hiding button, and Dialog, Store and OutOfLives assemble recurring panels. Objects passed
 * to Host.Asset serve as templates. ScrollDrag turns pointer down, mouse movement and pointer up
 * into the level carousel's drag.
 */
using System;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes of the build, made as the editor would have saved them: the objects the scripts look
/// up by name, tag and child index, with their fields wired. Art is blank.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// 0 the start screen, 1 level select, 2 to 4 the tutorial levels 1 to 3, N+1 level N.
    /// </summary>
    public static void Register()
    {
        Host.AddScene(0, StartScreen);
        Host.AddScene(1, LevelSelect);
        // The loop covers build indexes 2 through NUMBEROFLEVELS + 1, one per level.
        for (int i = 2; i <= LevelManager.NUMBEROFLEVELS + 1; i++)
        {
            // The for variable is shared by every iteration, so it is copied first. Without the
            // copy, each lambda would read the final i and every level would build the same scene.
            int buildIndex = i;
            Host.AddScene(i, () => Level(buildIndex));
        }
    }

    public static void StartScreen()
    {
        Transform ui = Make("Canvas", null).transform;
        Make("FadeOutPanel", ui, typeof(Animator));

        DataManager data = Add<DataManager>("DataManager", null);
        DatabaseManager database = Add<DatabaseManager>("DatabaseManager", null);
        // The two managers refer to each other, so both fields are set only after both exist.
        data.databaseManager = database;
        database.dataManager = data;
        Add<StatsManager>("StatsManager", null).dataManager = data;

        AudioScript music = Make("AudioSource", null, typeof(AudioSource), typeof(AudioScript)).GetComponent<AudioScript>();
        // One clip serves the start and level-select screens, plus one per chapter of 20 levels,
        // which is the layout AudioScript.ClipIndex reads. With 60 levels this makes 60 / 20 + 1 =
        // 4 clips, and level 60 maps to (60 - 1) / 20 + 1 = 3.
        music.clips = Clips(LevelManager.NUMBEROFLEVELS / 20 + 1);
        LevelManager levelManager = Add<LevelManager>("Level Manager", null);
        levelManager.audioScript = music;

        Purchaser purchaser = Add<Purchaser>("Purchaser", null);
        purchaser.dataManager = data;
        purchaser.levelManager = levelManager;
        Make("GameSparksManager", null, typeof(GameSparksManager), typeof(GameSparksUnity));
        Add<TargetFrameRate>("TargetFrameRate", null);
        HandleStartScene start = Add<HandleStartScene>("StartButton", ui);
        start.levelManager = levelManager;
        // The Button is added after HandleStartScene exists, so its listener can point at that
        // script's SelectLevel.
        start.gameObject.AddComponent<Button>().onClick.AddListener(start.SelectLevel);
        OnClick("RestorePurchasesButton", ui, purchaser.RestorePurchases);

        LoginUI login = Add<LoginUI>("LoginManager", null);
        login.databaseManager = database;
        login.levelManager = levelManager;
        // LoginUI keeps the Play and Facebook buttons. The Facebook one starts hidden, as do
        // LoadingHolder and ConnectedHolder, while LoadingHolderAuthenticated stays active.
        login.playButton = OnClick("PlayButton", ui, login.Play_bttn);
        login.facebookLoginButton = OnClick("FacebookLoginButton", ui, login.FacebookConnect_bttn);
        Off(login.facebookLoginButton.gameObject);
        login.loadingHolder = Off(Make("LoadingHolder", ui));
        login.loadingHolderAuthenticated = Make("LoadingHolderAuthenticated", ui);
        login.connectedHolder = Off(Make("ConnectedHolder", ui, typeof(ContentSizeFitter)));
        // The name label is a child of the hidden ConnectedHolder, so the click and show commands
        // cannot reach it until that holder is shown.
        login.connectedNameLabel = Label("ConnectedNameLabel", login.connectedHolder.transform);
    }

    public static void LevelSelect()
    {
        Transform ui = Make("Canvas", null).transform;
        // The fade panel's Animator is kept for DailyRewardManager further down.
        Animator fade = Make("FadeOutPanel", ui, typeof(Animator)).GetComponent<Animator>();
        GradientBackground gradient = Make("Main Camera", null, typeof(Camera), typeof(GradientBackground)).GetComponent<GradientBackground>();

        // UIManager, DailyRewardManager and an AudioSource share one object, so drm below is
        // fetched from this same object.
        GameObject managers = Make("UIManager", ui, typeof(UIManager), typeof(DailyRewardManager), typeof(AudioSource));
        UIManager uim = managers.GetComponent<UIManager>();
        uim.gradBackground = gradient;
        // Heart and Crystal are buttons with their labels beneath them. The heart runs
        // HandleNotEnoughLives, and the crystal opens the crystal store with false.
        uim.heart = OnClick("Heart", ui, uim.HandleNotEnoughLives).gameObject;
        uim.numberOfLivesLabel = Label("LivesLabel", uim.heart.transform);
        uim.livesTimeCounterLabel = Label("LivesTimeLabel", uim.heart.transform);
        uim.crystal = OnClick("Crystal", ui, () => uim.ShowCrystalStore(false)).gameObject;
        uim.CrystalAmountLabel = Label("CrystalLabel", uim.crystal.transform);
        // The iPhone X layout's widgets, shown on those models only.
        uim.heart_x = Off(OnClick("Heart_X", ui, uim.HandleNotEnoughLives).gameObject);
        // These X labels are not stored on UIManager. They exist only under the hidden X widgets.
        Label("LivesLabel_X", uim.heart_x.transform);
        Label("LivesTimeLabel_X", uim.heart_x.transform);
        uim.crystal_x = Off(OnClick("Crystal_X", ui, () => uim.ShowCrystalStore(false)).gameObject);
        Make("CrystalIcon_X", uim.crystal_x.transform, typeof(Image));
        Label("CrystalLabel_X", uim.crystal_x.transform);
        uim.chapterHeading = Label("ChapterHeading", ui);
        uim.moonImage = OnClick("Moon", ui, uim.OnMoonClick, typeof(Image)).GetComponent<Image>();
        uim.CompletedColour = new Color(1f, 0.8f, 0.3f);
        uim.totalKarmaLabel = Label("TotalKarmaLabel", ui);
        uim.karmaForLevelLabel = Label("KarmaForLevelLabel", ui);
        // The menu starts inactive, and its three buttons are its children, so they can be clicked
        // only once OnMenuClick has shown it.
        uim.menuAnimator = Off(Make("Menu", ui, typeof(Animator))).GetComponent<Animator>();
        uim.menuAnimator.openingClips.Add("Activate");
        uim.menuAnimator.closingClips.Add("Deactivate");
        OnClick("MenuButton", ui, uim.OnMenuClick);
        OnClick("WorldLeaderboardButton", uim.menuAnimator.transform, uim.OnLeaderboardWorldClick);
        OnClick("FriendsLeaderboardButton", uim.menuAnimator.transform, uim.OnLeaderboardFriendClick);
        OnClick("SoundButton", uim.menuAnimator.transform, uim.OnSoundClick);
        // The reward counter and the scrolling tutorial bubble start hidden, each with one label
        // child.
        uim.rewardCounter = Off(Make("RewardCounter", ui));
        Label("RewardCounterLabel", uim.rewardCounter.transform);
        uim.ScrollingTutorialBubble = Off(Make("ScrollingTutorialBubble", ui, typeof(Animator)));
        Label("ScrollingTutorialLabel", uim.ScrollingTutorialBubble.transform);

        uim.dialogueSuccess = Dialog("DialogueSuccess", ui);
        uim.dialogueInternetConnectivity = Dialog("DialogueInternetConnectivity", ui);
        uim.FacebookRewardPanel = Dialog("FacebookRewardPanel", ui);
        uim.FacebookRewardPanel_X = Dialog("FacebookRewardPanel_X", ui);
        // CollectButton sits in the plain Facebook reward panel and ConnectButton in the X one.
        OnClick("CollectButton", uim.FacebookRewardPanel.transform, uim.ReloadHomeScreen);
        OnClick("ConnectButton", uim.FacebookRewardPanel_X.transform, uim.FacebookConnect_bttn_InGame);
        // The store is built before the out-of-lives panels because both keep a reference to it.
        // dialogueSuccess is passed in as the store's purchase message.
        uim.storePanel = Store(ui, uim.dialogueSuccess);
        uim.outOfLivesPanel = OutOfLives("OutOfLives", ui, uim.storePanel);
        // Both out-of-lives panels come from one builder. Their children take the panel name as a
        // prefix, so OutOfLivesBuy and BuyLivesPanelBuy stay distinct for the click command.
        uim.BuyLivesPanel = OutOfLives("BuyLivesPanel", ui, uim.storePanel);
        uim.transitionPanel = Off(Make("TransitionPanel", ui, typeof(Animator)));
        uim.levelSelectedLabel = Label("LevelSelectedLabel", uim.transitionPanel.transform);
        uim.chapterSelectedLabel = Label("ChapterSelectedLabel", uim.transitionPanel.transform);
        // The close button follows the two labels among the panel's children. PlayLevelButton is
        // added after it further down.
        Close(uim.transitionPanel);

        GameObject world = Off(Make("LeaderboardWorldPanel", ui, typeof(WorldLeaderboardManager), typeof(Animator)));
        WorldLeaderboardManager worldBoard = world.GetComponent<WorldLeaderboardManager>();
        worldBoard.content = Make("WorldContent", world.transform);
        // The row is built at the scene root, not under the panel, and stored through Host.Asset
        // as the board's leaderboardHolder.
        Transform row = Make("WorldRow", null).transform;
        Label("Score", row);
        // Levels is a child of the Name text, and LevelsIcon a child of Levels, so the row nests
        // three deep.
        Transform levels = Label("Levels", Add<TextMeshProUGUI>("Name", row).transform).transform;
        Make("LevelsIcon", levels, typeof(Image));
        Label("Rank", row);
        worldBoard.leaderboardHolder = Host.Asset(row.gameObject);
        Close(world);
        uim.leaderboardWorldPanel = world;

        GameObject friends = Off(Make("LeaderboardFriendPanel", ui, typeof(FriendsLeaderboardManager), typeof(Animator)));
        FriendsLeaderboardManager friendsBoard = friends.GetComponent<FriendsLeaderboardManager>();
        friendsBoard.content = Make("FriendContent", friends.transform);
        Transform friendRow = Make("FriendRow", null).transform;
        Label("Score", friendRow);
        Label("Name", friendRow);
        Label("Place", friendRow);
        friendsBoard.leaderboardHolder = Host.Asset(friendRow.gameObject);
        OnClick("InviteButton", friends.transform, friendsBoard.AppRequest);
        Close(friends);
        uim.leaderboardFriendPanel = friends;

        SoundPanel sound = Add<SoundPanel>("SoundPanel", ui);
        sound.bgmSlider = Add<Slider>("BGMSlider", sound.transform);
        sound.sfxSlider = Add<Slider>("SFXSlider", sound.transform);
        // The slider value is ignored. Any change of either slider calls OnSliderValueChange,
        // including a change made by the slide command.
        sound.bgmSlider.onValueChanged.AddListener(value => sound.OnSliderValueChange());
        sound.sfxSlider.onValueChanged.AddListener(value => sound.OnSliderValueChange());
        // OK_Bttn is added first, so it runs before the second listener hides the panel.
        OnClick("SoundOkButton", sound.transform, sound.OK_Bttn).onClick.AddListener(() => sound.gameObject.SetActive(false));
        Close(sound.gameObject);
        uim.soundPanel = Off(sound.gameObject);

        DailyRewardManager drm = managers.GetComponent<DailyRewardManager>();
        drm.fadeOutPanelAnimator = fade;
        drm.clips = Clips(4);
        drm.showRewards_NotLoginPanel = Dialog("ShowRewardsNotLoginPanel", ui);
        drm.facebookLoginRecButton = OnClick("FacebookLoginRecButton", ui, drm.ShowFacebookShouldLogIn).gameObject;
        drm.dailyRewardPanel = Off(Make("DailyRewardPanel", ui, typeof(Animator)));
        Transform reward = drm.dailyRewardPanel.transform;
        // The gift box, flash, exit button and reward container all live under the hidden
        // DailyRewardPanel. Within it, only the gift box starts active, and the exit button hides
        // the whole panel.
        drm.giftBox = OnClick("GiftBox", reward, drm.PressOnGiftBox, typeof(Animator)).gameObject;
        drm.flash = Off(Make("Flash", reward, typeof(Animator)));
        drm.exitButton = Off(OnClick("ExitButton", reward, () => drm.dailyRewardPanel.SetActive(false)).gameObject);
        drm.rewardContainer = Off(Make("RewardContainer", reward));
        drm.amountRewardedLabel = Add<TextMeshProUGUI>("AmountRewardedLabel", drm.rewardContainer.transform);

        // The carousel carries LevelScroller and the ScrollDrag that moves its ScrollingPanel.
        // ScrollDrag.scroller must be set, since each of its handlers goes through it.
        GameObject carousel = Make("LevelScroller", ui, typeof(LevelScroller), typeof(AudioSource), typeof(ScrollDrag));
        LevelScroller scroller = carousel.GetComponent<LevelScroller>();
        scroller.uiManager = uim;
        scroller.scrollingPanel = Make("ScrollingPanel", carousel.transform).GetComponent<RectTransform>();
        scroller.center = Make("Center", carousel.transform).GetComponent<RectTransform>();
        scroller.levelLabel = Label("LevelLabel", ui);
        scroller.snapSpeed = 10f;
        // The level icon template is made at the root and passed through Host.Asset before it is
        // stored.
        scroller.levelsPrefab = Host.Asset(Make("Level", null, typeof(Levels), typeof(Image)));
        scroller.ScrollingTutorialBubble = uim.ScrollingTutorialBubble;
        carousel.GetComponent<ScrollDrag>().scroller = scroller;
        OnClick("PlayLevelButton", uim.transitionPanel.transform, scroller.OnSelectLevel);

        // Two sky layouts (iPhone X, other phones), each with a star per level and two more.
        Transform sky = Make("Stars", ui, typeof(StarsBlinker)).transform;
        // Layout 0 is Stars_X and layout 1 is Stars_Default. With 60 levels, each holds 62 stars,
        // all inactive.
        for (int layout = 0; layout < 2; layout++)
        {
            Transform holder = Make(layout == 0 ? "Stars_X" : "Stars_Default", sky).transform;
            for (int i = 0; i < LevelManager.NUMBEROFLEVELS + 2; i++)
                Off(Make("Star", holder, typeof(Animator)));
        }

        PromotionalPurchaseManager promo = Add<PromotionalPurchaseManager>("PromotionalPurchaseManager", ui);
        promo.canvas = ui.gameObject;
        promo.StarterPromoPanel = Off(Make("StarterPurchasePanel", ui));
        // The starter panel gets a buy button and a close button. PromoPanel gets a background and
        // one offer holding an image, three labels and a Buy button labelled Price.
        OnClick("StarterBuyButton", promo.StarterPromoPanel.transform, promo.BuyStarterPromo);
        Close(promo.StarterPromoPanel);
        promo.PromoPanel = Off(Make("PromoPanel", ui));
        Make("PromoBackground", promo.PromoPanel.transform);
        Transform offer = Make("PromoOffer", promo.PromoPanel.transform).transform;
        Make("Image", offer, typeof(Image));
        Label("DiscountPercentage", offer);
        Label("Usual Price", offer);
        Label("Desc", offer);
        Label("Price", Make("Buy", offer, typeof(Button)).transform);
        Close(promo.PromoPanel);
        // Each promo sprite is a fresh blank Sprite, since art is blank.
        promo.ShieldSprite = new Sprite();
        promo.SlowTimeSprite = new Sprite();
        promo.EnergySprite = new Sprite();
        promo.BundleSprite = new Sprite();
    }

    /// <summary>
    /// A level: the player at the origin, two kids on the way to the portal and an enemy above the
    /// path firing down across it. From level 6 on, each level adds one piece below the path, in
    /// turn by its number: a teleport pair, a following kid, a triangle, a stalking enemy. Build
    /// indexes 2 to 4 add the tutorial.
    /// </summary>
    public static void Level(int buildIndex)
    {
        Transform ui = Make("Canvas", null).transform;
        Make("FadeOutPanel", ui, typeof(Animator));
        Make("Main Camera", null, typeof(Camera));

        // The success dialogue, store and out-of-lives panel are built in this order because each
        // is passed to the next.
        GameObject success = Dialog("DialogueSuccess", ui);
        GameObject store = Store(ui, success);
        GameObject outOfLives = OutOfLives("OutOfLives", ui, store);

        // Body gives the player a 0.5 trigger circle at the origin and the Player tag.
        GameObject playerObject = Body("Player", Vector3.zero, "Player", typeof(Player), typeof(Rigidbody2D), typeof(Animator), typeof(AudioSource));
        Make("PlayerSprite", playerObject.transform, typeof(SpriteRenderer));
        Player player = playerObject.GetComponent<Player>();
        player.audioClips = Clips(2);
        // The death particle is not time-bent. The shield-break particle below is, as Particles
        // sets it up.
        player.PS_DeathParticle = Particles("DeathParticle", false);
        // The shield-break effect is a template carrying a SelfDestructAfterSec set to one second.
        player.shieldDeactivate = Host.Asset(Make("ShieldDeactivate", null, typeof(SpriteRenderer), typeof(SelfDestructAfterSec)));
        player.shieldDeactivate.GetComponent<SelfDestructAfterSec>().seconds = 1f;
        player.shieldDeactivate_Particle = Particles("ShieldDeactivateParticle", true);
        player.energyBar = Add<Slider>("EnergyBar", ui);
        player.energyBar.gameObject.AddComponent<Animator>();
        player.energyBar.value = 1f;
        Make("EnergyBarBackground", player.energyBar.transform, typeof(Image));

        GameObject stick = Make("Joystick", ui, typeof(VirtualJoystick), typeof(CanvasGroup), typeof(Image));
        // The joystick is 200 by 200. Player and joystick hold each other, and the Portal and
        // TouchPowerUp reach it as well.
        stick.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        Make("JoystickKnob", stick.transform, typeof(Image));
        stick.GetComponent<VirtualJoystick>().player = player;
        player.virtualJoystick = stick.GetComponent<VirtualJoystick>();
        Make("TimeLabel", ui, typeof(Text), typeof(TimeLabel));

        // The portal sits at x 6 with no tag, so the kids at x 2 and 4 lie between it and the
        // player at 0.
        GameObject portalObject = Body("Portal", new Vector3(6, 0, 0), null, typeof(Portal), typeof(Animator), typeof(AudioSource));
        Portal portal = portalObject.GetComponent<Portal>();
        portal.player = playerObject;
        portal.playerLight = Particles("PlayerLight", true);
        portal.virtualJoystick = player.virtualJoystick;
        player.portal = portalObject;

        // StageManager and Portal refer to each other, and the stage's power-up panels all start
        // hidden.
        StageManager stage = Add<StageManager>("StageManager", null);
        stage.portal = portalObject;
        portal.stageManager = stage;
        stage.energyPanel = Off(Make("EnergyPanel", ui, typeof(EnergyBoosterPanel), typeof(Animator)));
        stage.energyPanel.GetComponent<EnergyBoosterPanel>().timeLabel = Label("EnergyTimeLabel", stage.energyPanel.transform);
        stage.slowTimePanel = Off(Make("SlowTimePanel", ui, typeof(SlowTimePanel), typeof(Animator)));
        stage.slowTimePanel.GetComponent<SlowTimePanel>().timeLabel = Label("SlowTimeLabel", stage.slowTimePanel.transform);
        stage.shieldPanel = Off(Make("ShieldPanel", ui, typeof(Animator)));
        stage.abilitiesPanel = Off(Make("AbilitiesPanel", ui, typeof(AbilitiesPanel), typeof(Animator)));
        stage.abilitiesPanel.GetComponent<AbilitiesPanel>().storePanel = store;
        // Exit is the abilities panel's closing clip, the trigger AbilitiesPanel.ShowShopPanel
        // sets before opening the store.
        stage.abilitiesPanel.GetComponent<Animator>().closingClips.Add("Exit");
        OnClick("ShieldButton", stage.abilitiesPanel.transform, stage.POWERUP_Shield);
        OnClick("EnergyButton", stage.abilitiesPanel.transform, stage.POWERUP_Energy);
        OnClick("SlowTimeButton", stage.abilitiesPanel.transform, stage.POWERUP_SlowTime);
        Close(stage.abilitiesPanel);
        stage.dialogueInternetCon = Dialog("DialogueInternetConnectivity", ui);

        // TouchArea gets the abilities panel as its container and the joystick object. The player
        // keeps the TouchPowerUp.
        TouchPowerUp touch = Make("TouchArea", ui, typeof(TouchPowerUp), typeof(AudioSource)).GetComponent<TouchPowerUp>();
        touch.abilitiesContainer = stage.abilitiesPanel;
        touch.virtualJoystick = stick;
        player.touchPowerUp = touch;

        Enemy enemy = Make("Enemy", null, typeof(Enemy), typeof(SpriteRenderer)).GetComponent<Enemy>();
        // The enemy sits at (3, 3), above the path. A z rotation of -90 turns its local right axis
        // to point straight down.
        enemy.transform.localPosition = new Vector3(3, 3, 0);
        enemy.transform.localEulerAngles = new Vector3(0, 0, -90);
        enemy.frequency = 0.5f;
        // The bullet template overrides Body's 0.5 circle with 0.25 and is tagged Bullet. The
        // stalking enemy below reuses this same template.
        enemy.bullet = Host.Asset(Body("Bullet", Vector3.zero, "Bullet", typeof(Bullet), typeof(SpriteRenderer)));
        enemy.bullet.GetComponent<CircleCollider2D>().radius = 0.25f;
        enemy.bullet.GetComponent<Bullet>().speed = 2f;
        enemy.bullet.GetComponent<Bullet>().distance = 8f;

        GameObject kidParticle = Particles("KidParticle", true);
        // i = 1 and 2 put Kid 1 at x 2 and Kid 2 at x 4, and both share one particle template.
        for (int i = 1; i <= 2; i++)
            Body("Kid " + i, new Vector3(2 * i, 0, 0), "InactiveKid", typeof(InactiveKid), typeof(Animator)).GetComponent<InactiveKid>().particle = kidParticle;

        // The level number is one less than the build index, so build index 2 is level 1. From
        // level 6 on, level mod 4 picks the piece: 2 is a teleport (6, 10, ...), 3 a following kid
        // (7, 11), 0 a triangle (8, 12) and 1 a stalking enemy (9, 13). Levels 1 to 5 add none.
        int level = buildIndex - 1;
        if (level > 5 && level % 4 == 2)
        {
            // A reach above 1 lets a walk-in enter while the teleport is armed.
            Teleport entry = Body("Teleport", new Vector3(0, -3, 0), null, typeof(Teleport), typeof(Animator)).GetComponent<Teleport>();
            // Entry is below the player at x 0 and exit below the portal at x 6. Each is the
            // other's partner.
            Teleport exit = Body("Teleport (1)", new Vector3(6, -3, 0), null, typeof(Teleport), typeof(Animator)).GetComponent<Teleport>();
            entry.partner = exit;
            exit.partner = entry;
            entry.GetComponent<CircleCollider2D>().radius = exit.GetComponent<CircleCollider2D>().radius = 1f;
        }
        else if (level > 5 && level % 4 == 3)
        {
            // The following kid starts behind the player at x -2 and reuses the player's shield
            // and death effect templates.
            Kid kid = Body("Kid", new Vector3(-2, 0, 0), null, typeof(Kid), typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer)).GetComponent<Kid>();
            kid.deathSprite = new Sprite();
            kid.shieldDeactivate = player.shieldDeactivate;
            kid.shieldDeactivate_Particle = player.shieldDeactivate_Particle;
            kid.PS_DeathParticle = player.PS_DeathParticle;
        }
        else if (level > 5 && level % 4 == 0)
            Body("Triangle", new Vector3(0, -3, 0), "Triangle");
        else if (level > 5)
        {
            // The stalker sits at (3, -3), below the path and unrotated. It has the first enemy's
            // fire frequency and bullet, with STALKING set.
            Enemy stalker = Make("StalkingEnemy", null, typeof(Enemy), typeof(SpriteRenderer)).GetComponent<Enemy>();
            stalker.transform.localPosition = new Vector3(3, -3, 0);
            stalker.frequency = 0.5f;
            stalker.bullet = enemy.bullet;
            stalker.STALKING = true;
        }

        GameObject win = Make("WinPanel", ui, typeof(WinScene), typeof(AudioSource));
        WinScene winScene = win.GetComponent<WinScene>();
        winScene.stageManager = stage;
        // WinScene keeps all three buttons so it can turn them back on.
        winScene.nextButton = OnClick("NextButton", win.transform, winScene.Next);
        winScene.replayButton = OnClick("ReplayButton", win.transform, winScene.Replay);
        winScene.homeButton = OnClick("HomeButton", win.transform, winScene.Home);
        // Greyed out until the score has counted up.
        winScene.nextButton.interactable = winScene.replayButton.interactable = winScene.homeButton.interactable = false;
        winScene.energySlider = Add<Slider>("WinEnergySlider", win.transform);
        winScene.levelLabel = Label("WinLevelLabel", win.transform);
        winScene.karmaText = Label("KarmaText", win.transform);
        // FirstTimeReward starts hidden, with Exit as its closing clip and the share button inside
        // it.
        winScene.firstTimeReward = Off(Make("FirstTimeReward", win.transform, typeof(Animator)));
        winScene.firstTimeReward.GetComponent<Animator>().closingClips.Add("Exit");
        winScene.ShareButton = OnClick("ShareButton", winScene.firstTimeReward.transform, winScene.ShareButtonClick).gameObject;
        stage.winScene = winScene;
        // The win panel is wired while active and switched off last. The portal keeps a reference
        // to it.
        portal.winPanel = Off(win);

        GameOverScene gameOver = Add<GameOverScene>("GameOverPanel", ui);
        gameOver.levelLabel = Label("GameOverLevelLabel", gameOver.transform);
        gameOver.amountOfLivesLeft = Label("LivesLeftLabel", gameOver.transform);
        gameOver.livesTimeCounterLabel = Label("GameOverLivesTimeLabel", gameOver.transform);
        gameOver.homeButton = OnClick("GameOverHomeButton", gameOver.transform, gameOver.Home);
        gameOver.replayButton = OnClick("GameOverReplayButton", gameOver.transform, gameOver.Replay);
        gameOver.OutOfLivesPanel = outOfLives;
        // The game over panel is wired, hidden and handed to the player, with the level's own
        // out-of-lives panel attached.
        player.gameOverPanel = Off(gameOver.gameObject);

        // Build indexes 2, 3 and 4 (levels 1 to 3) get the tutorial handler and panel. TutStep0
        // and TutStep1 start shown, and TutStep2 hidden.
        if (buildIndex <= 4)
        {
            TutorialScript tutorial = Add<TutorialScript>("TutorialHandler", null);
            Animator panel = Add<Animator>("TutPanel", ui);
            panel.closingClips.Add("Exit");
            Transform holder = Make("TutSteps", panel.transform).transform;
            Make("TutStep0", holder);
            Make("TutStep1", holder);
            Off(Make("TutStep2", holder));
            OnClick("TutNextButton", panel.transform, tutorial.Tutorial2Transition);
            // Only build 2 gets the two speech bubbles, and only build 4 gets Scene_3_Label.
            if (buildIndex == 2)
            {
                Make("SpeechBubble", ui);
                Make("SpeechBubble (1)", ui);
            }
            if (buildIndex == 4)
                Label("Scene_3_Label", ui);
        }
    }

    // A named object with components, under a parent (null: the scene's root).
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        // The constructor adds every listed component at creation.
        GameObject go = new GameObject(name, components);
        // With worldPositionStays false, the child keeps its local position, rotation and scale as
        // made instead of being adjusted to hold its world placement.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    // A button whose OnClick list calls the handler, as the editor wires it.
    static Button OnClick(string name, Transform parent, Action handler, params Type[] components)
    {
        // Extra components are added before the Button. The handler is appended to onClick, so
        // later AddListener calls on the returned button run after it.
        Button button = Make(name, parent, components).AddComponent<Button>();
        button.onClick.AddListener(handler);
        return button;
    }

    // A panel's close button.
    static void Close(GameObject panel)
    {
        // The button is named after the panel plus Close, for example StorePanelClose, and hides
        // only that panel.
        OnClick(panel.name + "Close", panel.transform, () => panel.SetActive(false));
    }

    static Text Label(string name, Transform parent)
    {
        // Labels use the legacy Text component, which the show command prints.
        return Add<Text>(name, parent);
    }

    static GameObject Off(GameObject go)
    {
        // It returns the object it was given, so creating, storing and hiding fit in one
        // expression.
        go.SetActive(false);
        return go;
    }

    // A pop-up dialogue, closed until a script opens it.
    static GameObject Dialog(string name, Transform parent)
    {
        // The close button is added while the dialogue is still active, and only then is the
        // dialogue switched off.
        GameObject dialog = Make(name, parent, typeof(DialoguePopUp), typeof(Animator));
        Close(dialog);
        return Off(dialog);
    }

    // A world object with a trigger circle, at a point.
    static GameObject Body(string name, Vector3 at, string tag, params Type[] components)
    {
        GameObject go = Make(name, null, components);
        // Every body starts with a 0.5 radius circle, which callers may change. At the root,
        // localPosition is also the world position.
        go.AddComponent<CircleCollider2D>().radius = 0.5f;
        go.transform.localPosition = at;
        // A null tag leaves the object's default tag.
        if (tag != null)
            go.tag = tag;
        return go;
    }

    // A particle effect prefab; a time-bent one freezes with the player and is removed once it has played.
    static GameObject Particles(string name, bool timeBent)
    {
        GameObject go = Make(name, null, typeof(ParticleSystem));
        // MainModule is a struct that writes through to its particle system, so setting duration
        // on this copy changes the system.
        ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
        main.duration = 1f;
        if (timeBent)
            go.AddComponent<ParticleSystemUpdate>();
        return Host.Asset(go);
    }

    static GameObject Store(Transform parent, GameObject success)
    {
        StoreManager store = Make("StorePanel", parent, typeof(StoreManager), typeof(Animator)).GetComponent<StoreManager>();
        store.titleLabel = Add<TextMeshProUGUI>("StoreTitle", store.transform);
        store.descLabel = Add<TextMeshProUGUI>("StoreDesc", store.transform);
        // BuyLives takes 0 for BuyMaxLives and 1 to 3 for Buy500, Buy2000 and Buy5000. Each priced
        // button has its cost label as a child.
        OnClick("BuyMaxLives", store.transform, () => store.BuyLives(0));
        store.cost_500 = Add<TextMeshProUGUI>("Cost500", OnClick("Buy500", store.transform, () => store.BuyLives(1)).transform);
        store.cost_2000 = Add<TextMeshProUGUI>("Cost2000", OnClick("Buy2000", store.transform, () => store.BuyLives(2)).transform);
        store.cost_5000 = Add<TextMeshProUGUI>("Cost5000", OnClick("Buy5000", store.transform, () => store.BuyLives(3)).transform);
        Close(store.gameObject);
        store.purchaseSuccessDialogue = success;
        // The store gets a close button and is switched off like a dialogue.
        return Off(store.gameObject);
    }

    static GameObject OutOfLives(string name, Transform parent, GameObject store)
    {
        OutOfLivesPanel panel = Make(name, parent, typeof(OutOfLivesPanel), typeof(Animator)).GetComponent<OutOfLivesPanel>();
        panel.storePanel = store;
        // The cost label is a child of the Buy button, and both names take the panel's name as a
        // prefix.
        panel.cost = Label(name + "Cost", OnClick(name + "Buy", panel.transform, panel.BuyLives).transform);
        OnClick(name + "BuyWithCrystals", panel.transform, panel.BuyLivesWithCrystals);
        Close(panel.gameObject);
        // PopOut_PopUpPanel is registered as the panel's closing clip.
        panel.GetComponent<Animator>().closingClips.Add("PopOut_PopUpPanel");
        return Off(panel.gameObject);
    }

    static AudioClip[] Clips(int count)
    {
        // Each clip is a new blank AudioClip, and a count of 0 gives an empty array.
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
            clips[i] = new AudioClip();
        return clips;
    }
}

/// <summary>
/// The level carousel's scroll view and event trigger: a drag moves the panel with the finger,
/// then the scroller snaps.
/// </summary>
public class ScrollDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Must be set before any pointer event, since each handler uses it.
    /// </summary>
    public LevelScroller scroller;

    /// <summary>
    /// held is true between pointer down and up. fingerX and panelX hold the mouse and panel x at
    /// the press.
    /// </summary>
    bool held;
    float fingerX, panelX;

    public void OnPointerDown(PointerEventData ped)
    {
        held = true;
        fingerX = Input.mousePosition.x;
        panelX = scroller.scrollingPanel.anchoredPosition.x;
        scroller.OnDrag();
    }

    void Update()
    {
        // The panel follows the finger by the distance moved since the press. Pressed at x 100
        // with the panel at -50, a finger at 160 puts the panel at 10. The y value is kept.
        if (held)
            scroller.scrollingPanel.anchoredPosition = new Vector2(panelX + Input.mousePosition.x - fingerX, scroller.scrollingPanel.anchoredPosition.y);
    }

    public void OnPointerUp(PointerEventData ped)
    {
        held = false;
        // held is cleared before OnReleaseDrag, so Update stops moving the panel once the finger
        // is lifted.
        scroller.OnReleaseDrag();
    }
}
