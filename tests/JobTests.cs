/*
 * Each test relaunches the game and works through one feature. It sends command strings such as
 * "click GameManager StartGame false" or "wait 0.5", and moves the player loop on by seconds with
 * Engine.Run or by one frame with Engine.Frame. It then checks screen text, scene objects and
 * static game state. The stub store declines every purchase until a test sets the static
 * UnityPurchasing.paid, so the unpaid checks assume it is false when a test begins. Progress
 * reaches the next launch only through the PlayerPrefs file, which the stub writes on Save alone,
 * so tests save before relaunching with keepProgress.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>One test for each job of the game, run as the example runs it.</summary>
public class JobTests : Play
{
    [Fact]
    public void Launch_ShowsMenuAndFillsTheField()
    {
        Launch();
        string screen = Do("show");
        // A fresh launch starts with 50 coins, level 1 at 0 of 150 XP, the default skin, 25 rivals
        // and 125 food on the field, and all 500 pellets still in the pool.
        foreach (string line in new[] { "BestScore: 0", "Coins: 50", "XpLevel: 1", "Xp: 0", "XpLimit: 150", "XpFill: fill 0.00",
            "selected skin: default car", "VideoButton: Free video", "field: 25 rivals, 125 food, 0 pellets, 500 pellets in the pool" })
            Assert.Contains(line, screen);
        Assert.Equal(10, SkinManager.instance.premiumSkinItems.Count);
        Assert.Equal("500", SkinManager.instance.premiumSkinItems[9].coinTxt.text);
        Assert.Equal(20, SkinManager.instance.veteranSkinItems.Count);
        // The price text comes from catalog.txt beside the build, read by the stub
        // UnityPurchasing.Initialize, so this line must match that file.
        Assert.Contains("Pack6Price: $49.99", Do("click CoinBuyPanel SetActive true", "show"));
        Vector2 start = Game.allPlayers[0].Position;
        // Three seconds must move the first player while every player keeps x between 0.5 and
        // 99.5.
        Engine.Run(3);
        Assert.NotEqual(start, Game.allPlayers[0].Position);
        Assert.All(Game.allPlayers, p => Assert.InRange(p.Position.x, 0.5f, 99.5f));
    }

    [Fact]
    public void PlayerName_FromTheFieldOrTheNamesList()
    {
        Launch();
        Do("type NameField Speedy Joe", "click GameManager StartGame false");
        // The 3000 XP puts the car at the top of the leaderboard. The 1.1 seconds outlast its
        // once-a-second refresh, so the highlighted row carries the typed name.
        Me.EarnExp(3000);
        Engine.Run(1.1f);
        Assert.Contains("label Speedy Joe at", Do("show"));
        Assert.Contains("<color=#DE4D4EFF>Speedy Joe</color>", Text("Leaderboard"));

        // With the name field left empty, the name must be one whole line of Resources/names.txt,
        // which the stub Resources.Load reads as a TextAsset.
        Launch();
        Do("click GameManager StartGame false");
        Assert.Contains(Me.name, ((TextAsset)Resources.Load("names")).text.Split('\n'));
    }

    [Fact]
    public void Play_SpawnsTheCarWithProtection()
    {
        Launch();
        Do("click GameManager StartGame false", "wait 0.1");
        Assert.Same(SkinManager.instance.selectedSkin.car, Me.sprite.sprite);
        Assert.Equal(0, Me.score);
        Assert.True(Shown("InGame") && !Shown("MainMenu"));
        Assert.Contains("spawn protection, animation Player", Do("show"));
        Assert.Equal(9, Game.myCamera.orthographicSize);
        Assert.Equal(Me.Position, (Vector2)Game.myCamera.transform.position);
        // Five seconds end the spawn protection, so the car can be killed again. The head's
        // Animation is also stopped, which the stub shows as a null playing name.
        Engine.Run(5);
        Assert.True(Me.IsDeadable());
        Assert.Null(Me.headTransform.GetComponent<Animation>().playing);
    }

    [Fact]
    public void PlayBigger_StartsAfterTheVideoWithExtraMass()
    {
        Launch();
        Do("click adController ShowIncentivizedAdForStartBigger");
        Assert.Equal(GameState.InGame, Game.gameState);
        Assert.InRange(Me.earnedMass, 30, 44);
        Assert.Contains("rewarded video played", log.ToString());
    }

    [Fact]
    public void Move_PushesTowardTheStickAndStaysInTheField()
    {
        Launch();
        Do("click GameManager StartGame false");
        Put(Me, new Vector2(50, 50));
        // Holding the stick 40 straight down for one second must take the car more than 2 below y
        // 50, with x kept within 0.1. It must also turn the car to face 180 degrees, checked to
        // one decimal place.
        Do("down MoveJoystick 0 -40", "wait 1");
        Assert.True(Me.Position.y < 48 && Mathf.Abs(Me.Position.x - 50) < 0.1f);
        Assert.Equal(180, Me.ForwardAngle, 1);
        Put(Me, new Vector2(5, 50));
        // Dragging far left from x 5 for two seconds must stop the car exactly at x 0.5.
        Do("drag MoveJoystick -300 0", "wait 2");
        Assert.Equal(0.5f, Me.Position.x);
        Do("up MoveJoystick", "wait 2");
        Assert.True(Me.mainRigidbody.velocity.magnitude < 0.01f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Ball_ReleasesPullsBackAndTiesOn(bool pressOnly)
    {
        // Runs once for each input mode given to Launch, and both must behave alike. A 0.1 second
        // tap releases the ball and a 2 second hold ties it back on, with HoldBall and ThrowBall
        // swapping each time.
        Launch(press: pressOnly);
        Do("click GameManager StartGame false", "wait 0.5", "down FireJoystick", "wait 0.1", "up FireJoystick");
        Assert.False(Me.tied);
        Assert.True(Shown("HoldBall") && !Shown("ThrowBall"));
        Do("wait 0.5", "down FireJoystick", "wait 2");
        Assert.True(Me.tied);
        Assert.True(Shown("ThrowBall") && !Shown("HoldBall"));
    }

    [Fact]
    public void Eat_FoodAndPelletsGrowTheCar()
    {
        Launch();
        Do("click GameManager StartGame false");
        GameObj food = CollisionSystem.instance.eatables[0];
        // One frame on the first food eats it, giving earned mass 0.4 checked to 3 places, and the
        // food reappears more than 1 away.
        Put(Me, food.position);
        Engine.Frame();
        Assert.Equal(0.4f, Me.earnedMass, 3);
        Assert.True((food.position - Me.Position).magnitude > 1);
        Vector2 food2 = CollisionSystem.instance.eatables[1].position;
        // Offsetting the car by the trail's offset, then moving the trail onto the second food,
        // tests eating by the trail, which brings earned mass to 0.8.
        Put(Me, food2 - (Me.GetTrailPosition() - Me.Position));
        Me.trailRigidbody.transform.position = food2;
        Engine.Frame();
        Assert.Equal(0.8f, Me.earnedMass, 3);
        // Each eaten food must sit in exactly one of the 10000 map cells, at index y*100 + x of
        // the whole parts of its position; food at (12.7, 34.2) belongs only in cell 3412.
        foreach (GameObj eaten in new[] { food, CollisionSystem.instance.eatables[1] })
            Assert.Equal(new[] { (int)eaten.position.y * 100 + (int)eaten.position.x },
                Enumerable.Range(0, 10000).Where(i => CollisionSystem.instance.map[i].Contains(eaten)));
        // A pellet of size 1 at the car adds 0.15, taking 0.8 to 0.95. The pool count back at 500
        // shows the pellet returned to it.
        CollisionSystem.instance.AddNewlyCreatedMass(Me.Position, Vector2.zero, 1);
        Engine.Frame();
        Assert.Equal(0.95f, Me.earnedMass, 3);
        Assert.Equal(3, Me.score);
        Assert.Equal(500, PoolManager.instance.deadMasses.Count);
        // Growth lifts the trail scale above 1, the spring's x scale follows it exactly, and the
        // camera opens past its starting 9.
        Assert.True(Me.trailScale > 1 && Me.spring.transform.localScale.x == Me.trailScale);
        Assert.True(Game.myCamera.orthographicSize > 9);
    }

    [Fact]
    public void Kill_AndBeKilled()
    {
        Launch();
        Do("click GameManager StartGame false");
        // A hit during spawn protection counts no kill.
        Hit(Game.allPlayers[0], Me);
        Assert.Equal(0, XpManager.instance.KillCount);
        Put(Game.allPlayers[0], new Vector2(95, 5));
        Engine.Run(5.1f);
        Player rival = Rival();
        string name = rival.name;
        Hit(rival, Me);
        Assert.Equal(1, XpManager.instance.KillCount);
        Assert.Equal("You deleted \n" + name, Text("KillNoticeText"));
        // The killed rival respawns more than 3 from the trail. 1.1 seconds later at least 29
        // extra pellets lie on the field, and one more second hides the notice.
        Assert.True((rival.Position - Me.GetTrailPosition()).magnitude > 3);
        int pellets = CollisionSystem.instance.deadMasess.Count;
        Engine.Run(1.1f);
        Assert.True(CollisionSystem.instance.deadMasess.Count >= pellets + 29);
        Engine.Run(1);
        Assert.False(Shown("KillNotice"));
        Player killer = Rival(1);
        // Being hit by another rival ends the game and puts the killer's name in the same notice.
        Hit(Me, killer);
        Assert.Equal(GameState.GameOver, Game.gameState);
        Assert.Equal("You deleted by \n" + killer.name, Text("KillNoticeText"));
        Assert.True(Shown("KillNotice"));
    }

    [Fact]
    public void GameOver_ShowsStatisticsThenTheMenu()
    {
        Launch();
        StartAndProtectionOver();
        Me.EarnExp(5);
        XpManager.instance.AddKill();
        Hit(Me, Rival());
        // Dying records the round's score as the best score, both on screen and in
        // Items.bestScore, along with 1 kill, 5 seconds survived and 16 XP earned.
        Assert.Equal(Me.score.ToString(), Text("BestScore"));
        Assert.Equal(Me.score, Items.bestScore);
        Assert.Equal("1", Text("Kills"));
        Assert.Equal("5 sec.", Text("SurvivalTime"));
        Assert.Equal(Me.score.ToString(), Text("StatScore"));
        Assert.Equal("+16 XP", Text("EarnedXp"));
        Assert.False(Shown("MainMenu"));
        // The menu and both pop-ups return only after 1.5 seconds, and no interstitial may be
        // logged.
        Engine.Run(1.5f);
        Assert.True(Shown("MainMenu") && Shown("DoubleXpPopUp") && Shown("StatisticsPopUp"));
        Assert.DoesNotContain("interstitial", log.ToString());
    }

    [Fact]
    public void Xp_AddedByButtonOrDoubledByVideo()
    {
        Launch();
        // Claiming 20 XP shows "+ 20 XP", and the total reads 20 after 2.3 seconds. The video then
        // doubles the next 20, giving 20 + 2 * 20 = 60.
        XpManager.instance.earnedXP = 20;
        Do("click XpManager CalculateXPlevel false");
        Assert.Equal("+ 20 XP", Text("EarnedXpAnimText"));
        Assert.True(Shown("EarnedXpAnim"));
        Engine.Run(2.3f);
        Assert.Equal("20", Text("Xp"));
        XpManager.instance.earnedXP = 20;
        Do("click adController ShowIncentivizedAdForDoubleXP", "wait 4");
        Assert.Equal("60", Text("Xp"));
        Assert.False(Shown("EarnedXpAnim"));
    }

    [Fact]
    public void FreeCoinsVideo_Gives25()
    {
        Launch();
        // The video adds 25 to the starting 50, giving 75.
        Do("click adController ShowIncentivizedAdForFreeCoin", "wait 1");
        Assert.Equal("75", Text("Coins"));
    }

    [Fact]
    public void SkinShop_BuySelectCancel()
    {
        Launch();
        // The first premium skin costs all 50 starting coins and is selected on purchase. The
        // second then finds 0 coins and opens the coin panel instead.
        Do("click SkinShop SetActive true", "click premium/1 Buy");
        Assert.Equal("0", Text("Coins"));
        Assert.Contains("selected skin: premium1 car", Do("show"));
        Do("click premium/2 Buy");
        Assert.True(Shown("CoinBuyPanel"));
        Assert.Equal(0, Items.coinCountPlayerHas);
        Do("click premium/1 Cancel");
        Assert.Same(SkinManager.instance.defaultSkin, SkinManager.instance.selectedSkin);
        Do("click premium/1 Select");
        Assert.Same(SkinManager.instance.skinsPremium[0], SkinManager.instance.selectedSkin);
        Assert.Contains("not shown", Do("click veteran/1 Select"));
        // The chosen skin and its visible cancel button must survive a relaunch that reads
        // PlayerPrefs back from the saved file.
        PlayerPrefs.Save();
        Launch(keepProgress: true);
        Assert.Same(SkinManager.instance.skinsPremium[0], SkinManager.instance.selectedSkin);
        Assert.True(SkinManager.instance.premiumSkinItems[0].cancelBtn.activeSelf);
    }

    [Fact]
    public void CoinPacks_UnpaidFailPaidGrant()
    {
        Launch();
        // Unpaid, the stub store answers with OnPurchaseFailed, so coins stay at 50 and ads stay
        // on.
        Do("click InappController BuyConsumable 1");
        Assert.Contains("OnPurchaseFailed", log.ToString());
        Assert.Equal(50, Items.coinCountPlayerHas);
        Assert.False(Items.IsNoAds);
        UnityPurchasing.paid = true;
        // Coins granted by packs 1 to 6; for example, pack 3 adds 4200 to whatever the player
        // holds. After all six packs, ads are off too.
        int[] grants = { 600, 1300, 4200, 9500, 20000, 56000 };
        for (int pack = 1; pack <= 6; pack++)
        {
            int coins = Items.coinCountPlayerHas;
            Do("click InappController BuyConsumable " + pack);
            Assert.Equal(coins + grants[pack - 1], Items.coinCountPlayerHas);
        }
        Assert.True(Items.IsNoAds);
    }

    [Fact]
    public void NoAds_PaidStopsInterstitials()
    {
        Launch();
        // The no-ads purchase fails until paid is set. Once it is bought, 50 seconds of play, a
        // lost round and 1.6 more seconds must log no interstitial.
        Do("click InappController BuyNonConsumable");
        Assert.False(Items.IsNoAds);
        UnityPurchasing.paid = true;
        Do("click InappController BuyNonConsumable");
        Assert.True(Items.IsNoAds);
        Engine.Run(50);
        StartAndProtectionOver();
        Hit(Me, Rival());
        Engine.Run(1.6f);
        Assert.DoesNotContain("interstitial", log.ToString());
    }

    [Fact]
    public void RestorePurchases_NotReadyThenNotSupported()
    {
        // Before the first frame the store is not initialized. After one frame it is, and the
        // stub's Application.platform is always LinuxPlayer, where restoring is answered as not
        // supported.
        Launch(firstFrame: false);
        Do("click InappController RestorePurchases");
        Assert.Contains("RestorePurchases FAIL. Not initialized.", log.ToString());
        Engine.Frame();
        Do("click InappController RestorePurchases");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform.", log.ToString());
    }

    [Fact]
    public void Leaderboard_TopFiveEverySecond()
    {
        Launch();
        Do("click GameManager StartGame false");
        Me.EarnExp(3000);
        Engine.Run(1.1f);
        string[] rows = Text("Leaderboard").Split('\n');
        Assert.Equal(5, rows.Length);
        // The other four rows end in a score after the last space, and those scores must fall or
        // stay level.
        Assert.Equal("<color=#DE4D4EFF>" + Me.name + "</color>", rows[0].Trim());
        List<int> scores = new List<int>();
        for (int i = 1; i < 5; i++) scores.Add(int.Parse(rows[i].Substring(rows[i].LastIndexOf(' ') + 1)));
        Assert.Equal(scores.OrderByDescending(s => s), scores);
        // Half a second after a rival gains 5000 XP the old order still shows. 1.1 seconds after,
        // the rival leads.
        Game.allPlayers[0].EarnExp(5000);
        Engine.Run(0.5f);
        Assert.StartsWith("<color", Text("Leaderboard"));
        Engine.Run(0.6f);
        Assert.StartsWith(Game.allPlayers[0].name + " ", Text("Leaderboard"));
    }

    [Fact]
    public void Rivals_SeekFleeAndRelease()
    {
        Launch();
        EnemyControl rival = (EnemyControl)Game.allPlayers[0];
        for (int i = 1; i < Game.allPlayers.Count; i++) Put(Game.allPlayers[i], new Vector2(3 * i, 95));
        // With the rival pinned at (50, 50), this pellet 5.5 to its right must at some frame make
        // its move input exactly (1, 0, 0). Across 480 frames the rival must also release its ball
        // at least once.
        CollisionSystem.instance.AddNewlyCreatedMass(new Vector2(55.5f, 50), Vector2.zero, 1);
        bool released = false, seeks = false;
        for (int frame = 0; frame < 60 * 8; frame++)
        {
            Put(rival, new Vector2(50, 50));
            Engine.Frame();
            released |= !rival.tied;
            seeks |= rival.inputVectorForMove == new Vector3(1, 0, 0);
        }
        Assert.True(seeks && released);

        EnemyControl other = (EnemyControl)Game.allPlayers[1];
        // The other car's trail at (20, 20) lies 3 above the rival at (20, 17), with the car
        // itself at y 24.5. After 60 frames the rival's y input must be under -0.8, heading away.
        other.trailRigidbody.transform.position = new Vector2(20, 20);
        for (int frame = 0; frame < 60; frame++)
        {
            Put(rival, new Vector2(20, 17));
            Put(other, new Vector2(20, 24.5f));
            Engine.Frame();
        }
        Assert.True(rival.inputVectorForMove.y < -0.8f);
    }

    [Fact]
    public void Virus_KnocksAPelletOutOnItsFarSide()
    {
        Launch();
        Do("click GameManager StartGame false");
        Put(Me, new Vector2(31.4f, 30));
        Engine.Frame();
        // A pellet must land below x 29.5, within 0.3 of y 30, on the far side from the car placed
        // at x 31.4.
        Assert.Contains(CollisionSystem.instance.deadMasess, p => p.position.x < 29.5f && Mathf.Abs(p.position.y - 30) < 0.3f);
    }

    [Fact]
    public void PageButton_OpensThePage()
    {
        Launch();
        Do("click GUiManager OpenFace");
        // The stub Application.OpenURL prints the address after an "OpenURL: " prefix, which the
        // log must contain.
        Assert.Contains("OpenURL: https://social.example/game-page/", log.ToString());
    }

    [Fact]
    public void AdsTestButton_OpensTheTestSuite()
    {
        Launch();
        Do("click adController TestHeyzap");
        Assert.Contains("mediation test suite opened", log.ToString());
    }

    [Fact]
    public void Progress_SurvivesARestart()
    {
        Launch();
        UnityPurchasing.paid = true;
        // Spends all 50 coins on the first premium skin after buying no-ads, dies once and claims
        // 20 XP. After the save and relaunch, every one of these results must come back.
        Do("click InappController BuyNonConsumable", "click SkinShop SetActive true", "click premium/1 Buy");
        StartAndProtectionOver();
        Me.EarnExp(5);
        Hit(Me, Rival());
        XpManager.instance.earnedXP = 20;
        Do("click XpManager CalculateXPlevel false");
        PlayerPrefs.Save();
        Launch(keepProgress: true);
        string screen = Do("show");
        int best = Items.bestScore;
        foreach (string line in new[] { "BestScore: " + best, "Coins: 0", "Xp: 20", "XpLevel: 1", "selected skin: premium1 car" })
            Assert.Contains(line, screen);
        Assert.True(Items.IsNoAds);
        Assert.Contains("_1_", Items.unlockedPrimativeSkins);
    }
}
