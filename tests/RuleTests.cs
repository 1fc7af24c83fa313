/*
 * Each test starts a game with Play, drives it with fake touches, direct method calls and Run for
 * simulated seconds, then reads state back through public members, the Field reflection helper and
 * PlayerPrefs. Tests that call Play again after changing PlayerPrefs check behaviour that carries
 * over between launches, such as the login reward day and the cross-promotion rotation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that the jobs rest on, related cases grouped.</summary>
public partial class GameTests
{
    [Fact]
    public void PadRings_CentreStops_MoveRingRolls_OuterRingPunchesOnceATouch_FarTouchDoesNothing()
    {
        Play();
        Animator hands = P.Find("Hands").GetComponent<Animator>();
        // Touches are given as a kind and two offsets: 10 falls in the centre ring and must leave
        // the player at At(0, 0), 100 falls in the move ring, and 250 in the outer ring.
        s.Touch("down", 0, 10);
        Run(0.2f);
        Assert.Equal(At(0, 0), P.position);
        s.Touch("move", 0, 100);
        Run(0.2f);
        Assert.True(P.position.z > 0.5f);
        s.Touch("move", 0, 250);
        string first = hands.state;
        Assert.NotNull(first);
        Run(1.3f);
        // After 1.3 s a second touch in the outer ring, still during the same touch, must leave
        // the animator state unchanged, because each touch may punch only once.
        s.Touch("move", 10, 250);
        Assert.Equal(first, hands.state);
        s.Touch("up", 0, 0);
        // A fresh touch at 400 lies beyond every ring, so neither the position nor the hands state
        // may change.
        s.Touch("down", 0, 400);
        Vector3 at = P.position;
        Run(0.2f);
        Assert.Equal(at, P.position);
        Assert.Equal(first, hands.state);
    }

    [Fact]
    public void Health_NeverBelowZero_DizzySlowsToFortyPercent_RegainsAPointEveryTwoSecondsToTheCap_GrowthRaisesTheCap()
    {
        Play();
        MyBallController player = s.player;
        // Four hits must bottom out at 0 rather than go negative, and a player at 0 health must be
        // Dizzy.
        for (int i = 0; i < 4; i++) player.HeathReduce();
        Assert.Equal(0, Field<int>(player, "healthValue"));
        Assert.Equal(BallStatus.Dizzy, player.mBallStatus);
        s.Touch("down", 0, 100);
        Run(1);
        // Holding the move ring for 1 s while Dizzy must cover only about 2 units, between 1.9 and
        // 2.1.
        Assert.InRange(P.position.z, 1.9f, 2.1f);
        s.Touch("up", 0, 0);
        Run(1.1f);
        Assert.Equal(BallStatus.Wander, player.mBallStatus);
        Assert.Equal(1, Field<int>(player, "healthValue"));
        Run(6);
        // Six more seconds at one point per two seconds would allow three points and end at 4, so
        // the expected 3 shows the value stops at the cap.
        Assert.Equal(3, Field<int>(player, "healthValue"));
        player.biggerTimes = 1;
        player.HealthGrow();
        player.biggerTimes = 2;
        player.HealthGrow();
        // Two growth steps must lift both the cap and the current value from 3 to 5.
        Assert.Equal(5, Field<int>(player, "healthMax"));
        Assert.Equal(5, Field<int>(player, "healthValue"));
    }

    [Fact]
    public void PunchCycle_OnePunchACooldown_FistHidesThenMovesToTheOtherHand()
    {
        Play();
        PlayerHitScript hit = P.GetComponentInChildren<PlayerHitScript>();
        Transform hand = hit.FistFire.parent;
        hit.StartPunchAction();
        string first = hit.handsAnimator.state;
        float punchedAt = Field<float>(hit, "lastPunchTime");
        Assert.Equal("FistBall", hit.FistFire.tag);
        Run(0.3f);
        // This second punch comes 0.3 s after the first, inside the cooldown, so lastPunchTime
        // must keep its value.
        hit.StartPunchAction();
        Assert.Equal(punchedAt, Field<float>(hit, "lastPunchTime"));
        Run(0.4f);
        // At 0.7 s the fist must be hidden and tagged Player again instead of FistBall.
        Assert.False(hit.FistFire.gameObject.activeSelf);
        Assert.Equal("Player", hit.FistFire.tag);
        Run(0.6f);
        Assert.True(hit.FistFire.gameObject.activeSelf);
        // At 1.3 s the fist must be visible again and parented to the other hand, so the next
        // punch plays a different animator state.
        Assert.NotEqual(hand, hit.FistFire.parent);
        hit.StartPunchAction();
        Assert.NotEqual(first, hit.handsAnimator.state);
        BallHitScript ballHit = s.balls[0].hitScopeScript;
        ballHit.StartPunchAction();
        Run(0.9f);
        Assert.True(ballHit.FistFire.gameObject.activeSelf);
        Run(0.2f);
        Assert.False(ballHit.FistFire.gameObject.activeSelf);
    }

    [Fact]
    public void Aggression_StaysWithinZeroAndTen_DecidesTheNewTarget_AndTheLastOneMode()
    {
        Play(2);
        CommonBallScript ball = s.balls[0];
        // Sixty calls are far more than needed, so the value must be held at 10; the later sixty
        // reduce calls must likewise stop at 0.
        for (int i = 0; i < 60; i++) ball.MaybeGrowAggressive();
        Assert.Equal(10, ball.agressiveValue);
        // The collision comes from the second ball's fist, so at full aggression the ball must
        // chase that ball's transform.
        ball.collideBallTrans = s.balls[1].hitScopeScript.FistFire;
        ball.ChangeTargetLogic();
        Assert.Equal(BallStatus.Chase, ball.mBallStatus);
        Assert.Equal(s.balls[1].transform, ball.GetComponent<Pathfinding.AIDestinationSetter>().target);
        for (int i = 0; i < 60; i++) ball.MaybeReduceAggressive();
        Assert.Equal(0, ball.agressiveValue);
        ball.ChangeTargetLogic();
        Assert.Equal(BallStatus.Flee, ball.mBallStatus);
        // Last-one mode must chase at an aggression of 3 and flee at 2.
        ball.agressiveValue = 3;
        ball.StartLastOneMode();
        Assert.Equal(BallStatus.Chase, ball.mBallStatus);
        ball.agressiveValue = 2;
        ball.StartLastOneMode();
        Assert.Equal(BallStatus.Flee, ball.mBallStatus);
    }

    [Fact]
    public void Knockouts_OfTheSameSignGiveNoGrowthAndNoKill()
    {
        Play(2);
        s.player.SetBallSign(BallSign.Sumo);
        s.balls[0].SetBallSign(BallSign.Sumo);
        // Both knockouts are reported with the attacker's own sign, so neither may grow nor count
        // a kill.
        s.player.KillBallCallback(BallSign.Sumo, 0);
        s.balls[0].KillBallCallback(BallSign.Sumo, 0);
        Run(0.5f);
        Assert.Equal(0, s.player.biggerTimes);
        Assert.Equal(0, s.player.killCount);
        Assert.Equal(0, s.balls[0].biggerTimes);
    }

    [Fact]
    public void LoginReward_SixthDayPaysTheMost_ThenTheCycleStartsAgain_EarlierDaysMarked()
    {
        // Storing day 5 makes this launch day 6, which must pay 400, colour days 1 to 5 white and
        // day 6 green.
        PlayerPrefs.SetInt(LoginRewardScript.REF_LAST_DAY_NUM, 5);
        Play();
        Transform panel = s.loginReward.transform.Find("Panel");
        Assert.Equal(400, PlayerPrefs.GetInt(LoginRewardScript.PREF_ALL_MONEY_COUNT));
        Assert.Equal("400", panel.Find("LastDay").GetComponent<Text>().text);
        Assert.All(Enumerable.Range(1, 5), day => Assert.Equal(Color.white, panel.Find("Day" + day).GetComponent<Image>().color));
        Assert.Equal(Color.green, panel.Find("Day6").GetComponent<Image>().color);
        // A login time of "0" makes the next launch a new day; the total rises by 40 to 440 and
        // the day number wraps back to 1.
        PlayerPrefs.SetString(LoginRewardScript.REF_LAST_LOGIN_TIME, "0");
        Play();
        Assert.Equal(440, PlayerPrefs.GetInt(LoginRewardScript.PREF_ALL_MONEY_COUNT));
        Assert.Equal(1, PlayerPrefs.GetInt(LoginRewardScript.REF_LAST_DAY_NUM));
    }

    [Fact]
    public void IsNewDay_OnlyAfterTwentyFourHours_ThenStampsTheDay()
    {
        long now = LoginRewardScript.GetTimeStamp(true);
        // Sixty seconds short of 24 hours must not count as a new day.
        PlayerPrefs.SetString(LoginRewardScript.REF_LAST_LOGIN_TIME, (now - 24 * 3600 + 60).ToString());
        Assert.False(LoginRewardScript.IsNewDay());
        PlayerPrefs.SetString(LoginRewardScript.REF_LAST_LOGIN_TIME, (now - 24 * 3600).ToString());
        Assert.True(LoginRewardScript.IsNewDay());
        // The call that returns true stamps the current time, so an immediate second call must
        // return false.
        Assert.False(LoginRewardScript.IsNewDay());
    }

    [Fact]
    public void CrossPromotion_LeavesOutClickedApps_RotatesEachLaunch_GoesWhenAllAreClicked()
    {
        PlayerPrefs.SetString(MyCrossShare.PREF_ALREADY_CLICK_IDS, ",1000000001");
        // Seeds 1 to 12 each start a one-ball game, and the names of the cross-promotion panels
        // that appear are kept in launch order.
        string[] shown = Enumerable.Range(1, 12).Select(seed => Play(1, seed).crossShare).Where(c => c != null)
            .Select(c => c.transform.Find("Name").GetComponent<Text>().text).ToArray();
        Assert.True(shown.Length > 2);
        Assert.Equal("Pancake Tower", shown[0]);
        // Each name is paired with the one shown before it, so no two launches in a row may show
        // the same app.
        Assert.All(shown.Skip(1).Select((name, i) => (name, shown[i])), pair => Assert.NotEqual(pair.Item1, pair.Item2));
        Assert.DoesNotContain("Marble Meadow", shown);
        PlayerPrefs.SetString(MyCrossShare.PREF_ALREADY_CLICK_IDS, ",1000000001,1000000002,1000000003");
        // With three ids marked as clicked, no launch may show a panel.
        Assert.All(Enumerable.Range(1, 4), seed => Assert.True(Play(1, seed).crossShare == null));
    }

    [Fact]
    public void Flee_RunsFromThePlayer_AndNeedsOne()
    {
        Play(2);
        CommonBallScript ball = Hold(0, 2, 0);
        ball.agressiveValue = 3;
        ball.GetComponent<AiCommonBall>().canMove = true;
        Run(1);
        Assert.Equal(BallStatus.Flee, ball.mBallStatus);
        // After 1 s of free movement the fleeing ball must be more than 4 units from the player.
        Assert.True((ball.transform.position - P.position).magnitude > 4);
        // Without a player transform, the flee request must leave the ball in Wander.
        ball.playerTrans = null;
        ball.SetWandorStatus();
        ball.SetFleeStatus();
        Assert.Equal(BallStatus.Wander, ball.mBallStatus);
    }
}
