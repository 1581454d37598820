/*
 * Each fact launches a fresh scene through Play and then checks one game rule. It drives the game
 * with command lines, frames and direct placement of players, then reads state, UI text or the
 * console log. Some facts call CollisionSystem or XpManager directly, so that one step runs on its
 * own before anything else can change the staged state.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, and the slips mended in them.</summary>
public class RuleTests : Play
{
    [Fact]
    public void KillNotice_NamesTheKillerWhenThePlayerComesFirst()
    {
        Launch();
        StartAndProtectionOver();
        Player killer = Rival();
        Place(Me, killer);
        // The local player is listed first, yet the notice must still name the killer.
        CollisionSystem.instance.CheckPlayerCollisions(new List<Player> { Me, killer });
        Assert.True(Me.isDead);
        Assert.Equal("You deleted by \n" + killer.name, Text("KillNoticeText"));
    }

    [Fact]
    public void Head_HitByTwoBallsInOneFrame_DiesOnce()
    {
        Launch();
        StartAndProtectionOver();
        Player victim = Rival(0), first = Rival(1);
        Place(victim, first);
        // The local player's ball lands on the same spot as the other ball, so the victim's head
        // is hit by two balls in one check.
        Me.trailRigidbody.transform.position = first.GetTrailPosition();
        int pool = PoolManager.instance.deadMasses.Count;
        CollisionSystem.instance.CheckPlayerCollisions(new List<Player> { victim, first, Me });
        Assert.True(victim.isDead);
        // Mass goes out once only: a trailScale of 1 takes (int)(3 * 3.14 * 3.14) = (int)29.5788 =
        // 29 from the pool.
        Assert.Equal(pool - (int)(victim.trailScale * 3 * 3.14f * 3.14f), PoolManager.instance.deadMasses.Count);
        Assert.Equal(0, XpManager.instance.KillCount);
        Assert.Equal("", Text("KillNoticeText"));
    }

    [Fact]
    public void Pickup_AtTheFieldsEdge_EatsFoodAndEveryPelletOfACell()
    {
        Launch();
        Do("click GameManager StartGame false");
        GameObj food = CollisionSystem.instance.eatables[0];
        List<GameObj>[] map = CollisionSystem.instance.map;
        // The map holds 100 cells per row, at index y * 100 + x. The food leaves its old cell and
        // joins cell 99, the last column of the first row.
        map[(int)food.position.y * 100 + (int)food.position.x].Remove(food);
        food.position = new Vector2(99.5f, 0.5f);
        map[99].Add(food);
        Put(Me, new Vector2(99.5f, 0.5f));
        Engine.Frame();
        Assert.Equal(0.4f, Me.earnedMass, 3);
        Put(Me, new Vector2(99.5f, 99.5f));
        // This mass falls in cell 99 * 100 + 99 = 9999, the last cell, and earnedMass must rise
        // from 0.4 to 0.85.
        CollisionSystem.instance.AddNewlyCreatedMass(new Vector2(99.7f, 99.9f), Vector2.zero, 3);
        Engine.Frame();
        Assert.Equal(0.85f, Me.earnedMass, 3);
    }

    [Fact]
    public void Xp_LevelsAcrossSeveralLimits_AndUnlocksAVeteranSkinEveryFifthLevel()
    {
        Launch();
        // 901 passes the four limits that add up to 900. The level must be 5 with 1 XP left over.
        XpManager.instance.earnedXP = 150 + 200 + 250 + 300 + 1;
        Do("click XpManager CalculateXPlevel false");
        Assert.Equal(5, Items.currentXpLevel);
        Assert.Equal("1", Text("Xp"));
        Assert.Equal("5", Text("ReachedLevel"));
        Assert.True(Shown("EarnedSkinPart") && !Shown("ReachedLevelPart") && !Shown("CloseLevelReached"));
        // Level 5 selects the first veteran skin and names 10 as the next skin level.
        Assert.Same(SkinManager.instance.skinsVeteran[0], SkinManager.instance.selectedSkin);
        Assert.True(SkinManager.instance.veteranSkinItems[0].cancelBtn.activeSelf);
        Assert.Equal("10", Text("NextSkinLevel"));
        Engine.Run(1.6f);
        Assert.Equal("120", Text("Coins"));
        Assert.True(Shown("CloseLevelReached"));

        // 349 plus 1 makes 350, the next limit in the run 150, 200, 250, 300. Level 6 follows only
        // after the second call.
        XpManager.instance.earnedXP = 349;
        Do("click XpManager CalculateXPlevel false");
        Assert.Equal(5, Items.currentXpLevel);
        XpManager.instance.earnedXP = 1;
        Do("click XpManager CalculateXPlevel false");
        Assert.Equal(6, Items.currentXpLevel);
        Assert.True(Shown("ReachedLevelPart") && !Shown("EarnedSkinPart"));
        Assert.Same(SkinManager.instance.skinsVeteran[0], SkinManager.instance.selectedSkin);
    }

    [Fact]
    public void SkinUnlocks_IdOneIsNotFoundInsideTen()
    {
        Launch();
        Items.coinCountPlayerHas = 500;
        // Buys premium skin 10. The relaunch keeps PlayerPrefs, so the purchase must load again.
        Do("click SkinShop SetActive true", "click premium/10 Buy");
        PlayerPrefs.Save();
        Launch(keepProgress: true);
        // Ids sit between underscores. Item 0 must still offer its buy button even though "10"
        // contains a 1.
        Assert.Equal("_0_10_", Items.unlockedPrimativeSkins);
        Assert.True(SkinManager.instance.premiumSkinItems[9].cancelBtn.activeSelf);
        Assert.True(SkinManager.instance.premiumSkinItems[0].buyBtn.activeSelf);
    }

    [Fact]
    public void Interstitial_WaitsFiftySecondsFromLaunchAndNinetyBetweenAds()
    {
        Launch();
        // Each round takes about 6.7 seconds (5.1 + 1.6 plus a frame). The first ad comes in round
        // 1, about 52 seconds after launch. Round 2 comes too soon after it, and round 3 waits 90
        // more seconds.
        int[] expected = { 0, 1, 1, 2 };
        float[] pauses = { 0, 45, 0, 90 };
        for (int round = 0; round < 4; round++)
        {
            Engine.Run(pauses[round]);
            StartAndProtectionOver();
            Hit(Me, Rival());
            Engine.Run(1.6f);
            Assert.Equal(expected[round], Regex.Matches(log.ToString(), "interstitial shown").Count);
        }
    }

    [Fact]
    public void GameOverXp_CountsEachFoodByPlayTime()
    {
        Launch();
        // Resetting first makes the 61 seconds count from here, not from the launch.
        XpManager.instance.ResetValuesForStart();
        Engine.Run(61);
        for (int i = 0; i < 20; i++) XpManager.instance.AddEatableMass();
        XpManager.instance.CalculateXPtoAdd(0);
        Assert.Equal((36 + 4) * 2, XpManager.instance.earnedXP);
    }

    [Fact]
    public void Rivals_TakeTheirSkinsRope()
    {
        Launch();
        Assert.All(Game.allPlayers, rival => Assert.Same(rival.skin.line, rival.line.material.mainTexture));
    }

    [Fact]
    public void Rival_PullsItsBallBackWhenACarLiesBetween()
    {
        Launch();
        // The cast assumes the first player is an EnemyControl.
        EnemyControl rival = (EnemyControl)Game.allPlayers[0];
        Player blocker = Game.allPlayers[1];
        // Holds the rival at (50,50) for up to 600 frames until it is no longer tied.
        for (int frame = 0; frame < 600 && rival.tied; frame++)
        {
            Put(rival, new Vector2(50, 50));
            Engine.Frame();
        }
        Assert.False(rival.tied || rival.fireButtonDown);
        for (int frame = 0; frame < 15 && !rival.fireButtonDown; frame++)
        {
            Vector2 ball = rival.GetTrailPosition();
            // The blocker's head sits 35% of the way to the rival's ball: rival at (50,50) with
            // its ball at (60,50) gives (53.5,50).
            Put(blocker, rival.Position + (ball - rival.Position) * 0.35f);
            // (ball.y - 50, 50 - ball.x) is perpendicular to the ball's offset from (50,50), so
            // the blocker's ball lies 4.5 units across the rival's rope.
            blocker.trailRigidbody.transform.position = blocker.Position + new Vector2(ball.y - 50, 50 - ball.x).normalized * 4.5f;
            Engine.Frame();
        }
        Assert.True(rival.fireButtonDown);
    }
}
