/*
 * Checks the rules beneath the features: line pay multipliers, bet limits against the balance, the
 * daily streak count, chest reward pools, card gambling and pause timing. Where a rule can be
 * isolated, tests set reel cells or player data directly through the same Session and Play
 * helpers. Streak builds a save whose last daily reward lies a chosen number of days back and
 * reloads it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the features rest on, related cases together.
public class RuleTests {
    [Fact]
    public void PayLines_WildsBarsAndBreaksOnTheActiveLinesOnly() {
        // With one line played only the middle row pays, so the fixed top and bottom rows below
        // never count.
        Session s = Play.New(d => d.lines = 1);
        GameController game = s.scene.game;
        // Writes a three-row layout into the cells, clears both multipliers, scores every pattern
        // and returns the summed multiplier.
        Func<string, int> pay = rows => {
            for (int row = 0; row < 3; row++) {
                for (int reel = 0; reel < 3; reel++) {
                    // Cells are stored reel by reel, three rows each, so reel 1 row 0 is index 3.
                    s.scene.bars.cells[reel * 3 + row].type = Play.At(rows, row, reel);
                }
            }
            game.CURRENT_WIN_MULTIPLIER = 0;
            game.CURRENT_WIN_MAX_SINGLE_MUL = 0;
            s.scene.bars.checkAllPatterns();
            return game.CURRENT_WIN_MULTIPLIER;
        };
        const string top = "LEMON PLUM MELON / ", bottom = " / PLUM MELON LEMON";
        // A wild stands in for a cherry, so WILD CHERRY CHERRY pays 5.
        Assert.Equal(5, pay(top + "WILD CHERRY CHERRY" + bottom));
        Assert.Equal(10, pay(top + "BAR1 BAR2 BAR3" + bottom));
        // Any mix of bars pays 10, and a wild between two equal bars pays as those bars, 30.
        Assert.Equal(10, pay(top + "BAR3 WILD BAR1" + bottom));
        Assert.Equal(30, pay(top + "BAR2 WILD BAR2" + bottom));
        Assert.Equal(100, pay(top + "WILD WILD WILD" + bottom));
        // Scatters and chests pay no line multiplier, even with a wild between them.
        Assert.Equal(0, pay(top + "SCATTER SCATTER SCATTER" + bottom));
        Assert.Equal(0, pay(top + "CHEST WILD CHEST" + bottom));
        // A broken line pays nothing, even if it is all bars but one.
        Assert.Equal(0, pay(top + "CHERRY LEMON CHERRY" + bottom));
        Assert.Equal(0, pay(top + "BAR1 BAR2 CHERRY" + bottom));

        // Line 2 (the top row) pays only once two lines are played; the largest line is kept.
        const string twoLines = "CHERRY CHERRY CHERRY / MELON WILD MELON" + bottom;
        Assert.Equal(20, pay(twoLines));
        PlayerController.Data.lines = 2;
        // With two lines the top row's cherries add 5 for 25 in all, while the largest single line
        // stays 20.
        Assert.Equal(25, pay(twoLines));
        Assert.Equal(20, game.CURRENT_WIN_MAX_SINGLE_MUL);
    }

    [Fact]
    public void Bet_StaysWithinOneAndTheBalanceAndIsLoweredToFitBeforeASpin() {
        Session s = Play.New(d => d.coins = 30);
        s.Do("plus");
        s.Do("plus");
        // From 30 coins the bet rises to 3 (a total of 27) and stops, since bet 4 would need 36.
        Assert.Contains("bet 3 | lines 9 | total 27", s.Do("plus"));
        s.Do("minus");
        s.Do("minus");
        Assert.Contains("bet 1 | lines 9 | total 9", s.Do("minus"));

        // Too little for the bet: the bet goes down first, then the lines, then it spins.
        s = Play.New(d => { d.coins = 50; d.currentBet = 10; });
        Play.Land(Play.NoWin);
        // Bet 10 on 9 lines needs 90 of the 50 coins, so the bet drops to 5 (45), leaving 5.
        Assert.Contains("coins 5 | bet 5 | lines 9 | total 45", s.Do("spin"));
        Play.Land(Play.NoWin);
        // Bet 1 on 5 lines spends the last 5 coins; with none left, the lost game dialog follows.
        string status = s.Do("spin");
        // Bet 1 on 9 lines needs 9, more than the 5 left, so lines drop to 5.
        Assert.Contains("coins 0 | bet 1", status);
        Assert.Equal("lost game dialog", Play.Open(status));
    }

    /// <summary>
    /// Writes a save with the given streak and the last reward daysAgo days back (86400000 ms a
    /// day), or 0 when daysAgo is negative. It then loads the save and returns the player data as
    /// stored after start-up.
    /// </summary>
    static PlayerData Streak(int daysInRow, double daysAgo, out Session s) {
        string dir = Play.NewDir();
        long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        Play.WriteSave(dir, d => { d.daysInRow = daysInRow; d.lastDailyRewardTime = daysAgo < 0 ? 0 : now - (long)(daysAgo * 86400000); });
        s = Play.Load(dir);
        return Play.Saved();
    }

    [Fact]
    public void DailyStreak_FirstLaunchSameDayNextDayAfterFifteenAndAMissedDay() {
        long before = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        // With no earlier reward the streak stays 0, the time is stamped now and no window opens.
        PlayerData first = Streak(0, -1, out Session s);
        Assert.Equal(0, first.daysInRow);
        Assert.True(first.lastDailyRewardTime >= before);
        Assert.Equal("none", Play.Open(s.Status()));

        // Half a day later counts as the same day, so the streak is kept and no window shows.
        Assert.Equal(3, Streak(3, 0.5, out s).daysInRow);
        Assert.Equal("none", Play.Open(s.Status()));

        // A day and a half later advances the streak to 4 and opens the rewards.
        Assert.Equal(4, Streak(3, 1.5, out s).daysInRow);
        Assert.Equal("daily rewards", Play.Open(s.Status()));

        // After 15 the streak starts over at 1, as it also does after a gap of 3 days.
        Assert.Equal(1, Streak(15, 1.5, out s).daysInRow);
        Assert.Equal(1, Streak(6, 3, out s).daysInRow);
        Assert.Equal("daily rewards", Play.Open(s.Status()));
    }

    [Fact]
    public void Chests_EachWindowDrawsFromItsPoolsWithCoinsByBetBand() {
        // A total bet of 120 × 1 line chooses the bet band that the coin rewards come from.
        Session s = Play.New(d => { d.coins = 5000; d.currentBet = 120; d.lines = 1; });
        Scripted random = Play.Land("CHEST CHEST CHEST / MELON BAR1 PINEAPPLE / LEMON PLUM CHERRY");
        random.ints.Enqueue(4);
        random.ints.Enqueue(2);
        s.Do("spin");
        s.Do("chest 6");
        Assert.Contains("win 1000", s.Do("wait 5"));
        string[] shown = s.scene.chests.rewardImg.Select(r => r.GetComponentInChildren<Text>().text).OrderBy(t => t).ToArray();
        // Sorted, the short texts are one empty and the counts 3 and 5, and the other three are
        // distinct coin amounts from the band's set.
        Assert.Equal(new[] { "", "3", "5" }, shown.Where(t => t.Length < 2));
        string[] coins = shown.Where(t => t.Length > 1).ToArray();
        Assert.Equal(3, coins.Distinct().Count());
        Assert.All(coins, c => Assert.Contains(c, new[] { "200", "600", "1000", "1600" }));

        // A chest of three free spins starts them, for no bet, once the window closes.
        s.Do("take");
        random = Play.Land("CHEST CHEST CHEST / MELON BAR1 PINEAPPLE / LEMON PLUM CHERRY");
        random.ints.Enqueue(1);
        s.Do("spin");
        string status = s.Do("chest 1");
        // 5000 − 120 + 1000 = 5880, less 120 for this spin is 5760. The chest's three free spins
        // then start with no bet, one already spinning and 2 left.
        Assert.StartsWith("state SPINNING | coins 5760", status);
        Assert.Contains("free spins 2", status);
    }

    [Fact]
    public void Card_ColoursPayTheirGuessTheJokerPaysEitherAndAMissLosesTheWin() {
        Session s = Play.New();
        Play.Land("CHERRY CHERRY CHERRY / CHERRY CHERRY CHERRY / CHERRY CHERRY CHERRY");
        s.Do("spin");
        var card = new Scripted();
        Host.SetField(s.scene.card, "random", card);
        // Each queued int is the next card drawn: 13 and then 27 both win on black, doubling 45 to
        // 90 and then 180.
        card.ints.Enqueue(13);
        Assert.Contains("win 90", s.Do("black"));
        card.ints.Enqueue(27);
        Assert.Contains("win 180", s.Do("black"));
        card.ints.Enqueue(1);
        // A miss loses the 180 and returns to IDLE at 991 with nothing won.
        Assert.StartsWith("state IDLE | coins 991 | bet 1 | lines 9 | total 9 | win 0", s.Do("red"));
    }

    [Fact]
    public void Pause_TimeInTheMenuDuringASpinIsNotSpinTime() {
        Session s = Play.New();
        Play.Land(Play.NoWin);
        // Methods are called directly so that the host clock can be run in exact steps.
        s.scene.game.OnClickSpin();
        Host.Run(0.5f);
        s.scene.game.OnPauseClick();
        // Ten seconds in the menu is well beyond a spin, yet the state is still SPINNING after
        // resume.
        Host.Run(10f);
        Assert.Equal(GameState.MENU, GameController.currentState);
        s.scene.menu.OnResumeClicked();
        Host.Run(0.5f);
        Assert.Equal(GameState.SPINNING, GameController.currentState);
        // The spin then finishes on the queued layout.
        Assert.Contains("reels " + Play.NoWin, s.Do("wait 5"));
    }
}
