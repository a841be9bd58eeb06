/*
 * Drives the slot game end to end, one feature per test, through a Session that takes player words
 * such as spin, take or esc. Each word returns a status line "state X | coins N | bet N | lines N
 * | total N | win N | free spins N", followed by the reels and any open window. Play.Land queues
 * the symbols the next spin shows, so every amount can be worked out from the pay rules. Play.New
 * starts from a fresh save, while Play.WriteSave and Play.Load let a test restart over the same
 * save directory. Most tests begin at 1000 coins, bet 1 and 9 lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Dallefen;
using DigitalRuby.FastLineRenderer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a feature, each through the player's scene and words.
public class FeatureTests {
    /// <summary>
    /// Every cell is CHERRY, so all nine lines carry three cherries: at bet 1 that pays 5 a line,
    /// 45 in all, the known win several tests build on.
    /// </summary>
    const string Cherries = "CHERRY CHERRY CHERRY / CHERRY CHERRY CHERRY / CHERRY CHERRY CHERRY";

    /// <summary>
    /// Returns everything after "reels " in the status, the three rows split by " / " as in
    /// Cherries. A status with no reels part gives an empty string, since a failed match has an
    /// empty group.
    /// </summary>
    static string Reels(string status) {
        return Regex.Match(status, "reels (.*)").Groups[1].Value;
    }

    // The banner whose win sound played, stopped again for the next spin.
    static string Banner(Session s) {
        GameController game = s.scene.game;
        string shown = "";
        // Checks the three logos in a fixed order, so two sounds playing at once would give their
        // win types joined together, and an empty result means no banner sound played.
        foreach (var logo in new[] { game.winLogo, game.greatWinLogo, game.jackpotLogo }) {
            AnimationWin win = logo.GetComponent<AnimationWin>();
            if (win.winSound.isPlaying) {
                shown += win.winType;
                // Stopping the sound keeps a later spin in the same test from finding it still
                // playing and reading two banners.
                win.winSound.Stop();
            }
        }
        return shown;
    }

    [Fact]
    public void Start_PlaysTheIntroThenShowsIdleWithTheTexts() {
        Session s = Play.New();
        // A fresh save starts at 1000 coins with bet 1 on 9 lines, so the total is 1 × 9 = 9.
        Assert.StartsWith("state IDLE | coins 1000 | bet 1 | lines 9 | total 9 | win 0 | free spins 0", s.Status());
        Assert.False(s.scene.intro.gameObject.activeSelf);
        Assert.Equal(1920f, GameController.canvasSize.y);
    }

    [Fact]
    public void Spin_PaysTheTotalBetAndCountsWinsWithTheirBanner() {
        Session s = Play.New();
        // Queues the symbols that the spin below lands on.
        Play.Land(Cherries);
        string status = s.Do("spin");
        // 1000 − 9 = 991 is paid, and 9 lines × 5 = 45 is held as a pending win, not yet in the
        // balance.
        Assert.StartsWith("state SPINNING_FINISHED_TAKEWIN | coins 991 | bet 1 | lines 9 | total 9 | win 45", status);
        Assert.Equal(Cherries, Reels(status));
        Assert.Equal("NORMAL", Banner(s));

        // The pending win is taken before the next spin, which moves it into coins and returns to
        // IDLE.
        s.Do("take");
        Play.Land("BAR1 BAR1 BAR1 / BAR1 BAR1 BAR1 / BAR1 BAR1 BAR1");
        // Nine BAR1 lines pay 225, 25 a line; this size shows the GREAT banner where 45 showed
        // NORMAL.
        Assert.Equal(225, Play.Value(s.Do("spin"), "win"));
        Assert.Equal("GREAT", Banner(s));

        s.Do("take");
        Play.Land("WILD WILD WILD / WILD WILD WILD / WILD WILD WILD");
        // Nine WILD lines pay 900, 100 a line, and show the JACKPOT banner.
        Assert.Equal(900, Play.Value(s.Do("spin"), "win"));
        Assert.Equal("JACKPOT", Banner(s));
    }

    [Fact]
    public void Lines_GoRoundWithTheTotalAndOneIsShownOnTap() {
        Session s = Play.New();
        // Each lines press steps the count, going round from the full 9 back to 1, and the total
        // follows as bet × lines.
        Assert.Contains("lines 1 | total 1", s.Do("lines"));
        Assert.Contains("lines 2 | total 2", s.Do("lines"));
        // With two lines played, only the first two payline images are shown.
        Assert.Equal(new[] { true, true, false }, s.scene.bars.paylines.Take(3).Select(p => p.activeSelf));

        s.Do("paytable");
        // From the paytable, tapping payline 4 shows only that line, index 3 counting from zero,
        // even though two lines are played.
        s.Do("payline 4");
        Assert.Equal(new[] { 3 }, Enumerable.Range(0, 9).Where(i => s.scene.bars.paylines[i].activeSelf));
    }

    [Fact]
    public void Bet_PlusAndMinusChangeItAndAHeldButtonRepeats() {
        Session s = Play.New();
        // plus raises the bet by one, so the total goes from 9 to 18, and minus brings it back.
        Assert.Contains("bet 2 | lines 9 | total 18", s.Do("plus"));
        Assert.Contains("bet 1 | lines 9 | total 9", s.Do("minus"));
        // By the test's name, plus 2 holds the button, and the repeat must carry the bet past 5
        // rather than one step.
        Assert.True(Play.Value(s.Do("plus 2"), "bet") > 5);
    }

    [Fact]
    public void Hold_KeepsReelsForOneSpinAfterNoWinButNotTwiceRunning() {
        Session s = Play.New();
        // NoWin lands a layout with no winning line, after which holds are offered for the next
        // spin.
        Play.Land(Play.NoWin);
        s.Do("spin");
        s.Do("hold 1");
        s.Do("hold 2");
        s.Do("hold 3");
        // holdStates is static, one flag per reel, and the third request leaves reel 3 unheld.
        Assert.Equal(new[] { true, true, false }, GameController.holdStates);

        Play.Land("CHERRY LEMON MELON / MELON BAR1 PLUM / LEMON PLUM PINEAPPLE");
        string status = s.Do("spin");
        Assert.Equal("CHERRY LEMON MELON / MELON BAR1 PLUM / LEMON PLUM PINEAPPLE", Reels(status));
        // A spin with holds still costs the full total: 991 − 9 = 982.
        Assert.Contains("coins 982", status);

        // Right after a spin that used holds, holding is not offered again, so reel 1 stays
        // unheld.
        s.Do("hold 1");
        Assert.False(GameController.holdStates[0]);
    }

    [Fact]
    public void Gamble_ARightColourDoublesTheWin() {
        Session s = Play.New();
        Play.Land(Cherries);
        s.Do("spin");
        // Scripted is a queued random source. Putting it in the card's private random field makes
        // the next draw the queued 14, which this test expects to come up red.
        var card = new Scripted();
        card.ints.Enqueue(14);
        Host.SetField(s.scene.card, "random", card);
        // A right guess doubles the pending win: 45 × 2 = 90.
        Assert.Contains("win 90", s.Do("red"));
    }

    [Fact]
    public void TakeWin_MovesTheWinToTheBalance() {
        Session s = Play.New();
        Play.Land(Cherries);
        s.Do("spin");
        // 991 + 45 = 1036, and the win goes back to 0.
        Assert.StartsWith("state IDLE | coins 1036 | bet 1 | lines 9 | total 9 | win 0", s.Do("take"));
    }

    [Fact]
    public void FreeSpins_ThreeScattersGiveFiveThatSpinByThemselves() {
        Session s = Play.New();
        // Land returns the Scripted source it queued into, so the test can later check that every
        // queued draw was used.
        Scripted random = Play.Land("SCATTER SCATTER SCATTER / MELON BAR1 PINEAPPLE / LEMON PLUM CHERRY");
        // Five NoWin layouts, one for each free spin that the three scatters award.
        for (int spin = 0; spin < 5; spin++) {
            Play.Land(Play.NoWin);
        }
        // The remaining free spins are already below 5 right after the trigger, as the first free
        // spin starts by itself.
        Assert.True(Play.Value(s.Do("spin"), "spins") < 5);
        // Thirty seconds with no input lets all five free spins run.
        string status = s.Do("wait 30");
        // Free spins cost nothing, so coins stay at 991 after the paid trigger spin.
        Assert.StartsWith("state IDLE | coins 991 | bet 1 | lines 9 | total 9 | win 0 | free spins 0", status);
        // The doubles queue that Land filled is empty, so every queued layout was drawn.
        Assert.Empty(random.doubles);

        // A winning free spin credits its win once.
        Play.Land("SCATTER SCATTER SCATTER / MELON BAR1 PINEAPPLE / LEMON PLUM CHERRY");
        // The first free spin lands the cherries and the other four land no win.
        Play.Land(Cherries);
        for (int spin = 1; spin < 5; spin++) {
            Play.Land(Play.NoWin);
        }
        s.Do("spin");
        // The trigger spin leaves 991 − 9 = 982, and the cherry win of 45 stays pending after the
        // free spins end instead of being added to coins.
        Assert.StartsWith("state SPINNING_FINISHED_TAKEWIN | coins 982 | bet 1 | lines 9 | total 9 | win 45 | free spins 0", s.Do("wait 30"));
    }

    [Fact]
    public void ChestBonus_ThePickedChestPaysAndTheOthersShow() {
        Session s = Play.New();
        // Besides the symbols, two ints are queued for the chest draws, and the spin then opens
        // the chests window.
        Scripted random = Play.Land("CHEST CHEST CHEST / MELON BAR1 PINEAPPLE / LEMON PLUM CHERRY");
        random.ints.Enqueue(4);
        random.ints.Enqueue(0);
        Assert.Equal("chests", Play.Open(s.Do("spin")));
        s.Do("chest 2");
        // Five seconds after chest 2 is picked, its reward of 100 is the pending win, while the
        // total of 9 is already paid.
        string status = s.Do("wait 5");
        Assert.StartsWith("state SPINNING_FINISHED_TAKEWIN | coins 991 | bet 1 | lines 9 | total 9 | win 100", status);
        ChestsController chests = s.scene.chests;
        // Every reward image, picked or not, ends on one of the reward background sprites, so the
        // unpicked chests are revealed too.
        Assert.All(chests.rewardImg, reward => Assert.Contains(reward.sprite, chests.rewardBackgroundSprites));
    }

    [Fact]
    public void DailyReward_TheNextDayOpensTodaysChestAndPaysIt() {
        string dir = Play.NewDir();
        // The current time in milliseconds, the unit lastDailyRewardTime is stored in.
        long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        // 129600000 ms is 36 hours, 1.5 days, so the last reward was the previous day and a streak
        // of 3 moves on to day 4.
        Play.WriteSave(dir, d => { d.daysInRow = 3; d.lastDailyRewardTime = now - 129600000L; });
        Session s = Play.Load(dir);
        DailyRewardViewController daily = s.scene.daily;
        Assert.Equal("daily rewards", Play.Open(s.Status()));
        Assert.Equal(new[] { "100", "300", "500" }, daily.rewardImg.Take(3).Select(r => r.GetComponentInChildren<Text>().text));
        // Today's chest, index 3 for day 4, keeps full colour, while later days are greyed to a
        // red of 150/255.
        Assert.Equal(Color.white.r, daily.chests[3].GetComponent<Image>().color.r);
        Assert.All(daily.chests.Skip(4), c => Assert.Equal(150f / 255f, c.GetComponent<Image>().color.r));

        // Claiming day 4 adds 700 to the 1000 coins.
        Assert.Contains("coins 1700", s.Do("daily 4"));
        Assert.StartsWith("state IDLE", s.Do("daily close"));
        Assert.Equal("none", Play.Open(s.Status()));
    }

    [Fact]
    public void Paytable_OpensAndClosesWithBackAndEscape() {
        Session s = Play.New();
        string status = s.Do("paytable");
        Assert.StartsWith("state PAYTABLE", status);
        Assert.Equal("paytable", Play.Open(status));
        // back and esc both leave the paytable for IDLE.
        Assert.StartsWith("state IDLE", s.Do("back"));
        s.Do("paytable");
        status = s.Do("esc");
        Assert.StartsWith("state IDLE", status);
        Assert.Equal("none", Play.Open(status));
    }

    [Fact]
    public void Menu_ScreensOpenAndEscapeGoesOneStepBack() {
        Session s = Play.New();
        Assert.StartsWith("state MENU", s.Do("menu"));
        // resume closes the menu with no window left open.
        Assert.Equal("none", Play.Open(s.Do("resume")));
        s.Do("menu");
        Assert.Equal("menu instructions", Play.Open(s.Do("instructions")));
        // Menu screens form a stack: each esc goes back one screen, and esc from the top menu
        // closes it into IDLE.
        Assert.Equal("menu", Play.Open(s.Do("esc")));
        Assert.Equal("menu options", Play.Open(s.Do("options")));
        // about opens over options, so esc returns to options rather than to the menu.
        Assert.Equal("menu about", Play.Open(s.Do("about")));
        Assert.Equal("menu options", Play.Open(s.Do("esc")));
        Assert.Equal("menu", Play.Open(s.Do("esc")));
        string status = s.Do("esc");
        Assert.Equal("none", Play.Open(status));
        Assert.StartsWith("state IDLE", status);
    }

    [Fact]
    public void MusicAndSounds_TurnOffAndStaySoAfterARestart() {
        string dir = Play.NewDir();
        // A save written with no changes gives the reload below a file with music and sounds on.
        Play.WriteSave(dir, null);
        Session s = Play.Load(dir);
        Assert.True(s.scene.game.GetComponent<AudioSource>().isPlaying);
        s.Do("menu");
        s.Do("options");
        s.Do("music");
        s.Do("sounds");
        Assert.False(s.scene.game.GetComponent<AudioSource>().isPlaying);
        // Sounds off mutes effect sources such as the card flip, while music off stops the game's
        // own AudioSource.
        Assert.True(s.scene.card.flipSound.mute);

        // Loading the same directory again reads the settings back from the save.
        s = Play.Load(dir);
        Assert.False(s.scene.game.GetComponent<AudioSource>().isPlaying);
        Assert.True(s.scene.card.flipSound.mute);
        // PlayerController.Data is static and holds what was loaded, so both flags are read after
        // the restart.
        Assert.False(PlayerController.Data.music || PlayerController.Data.sounds);
    }

    [Fact]
    public void Language_ChangesTheTextsAndIsKeptAtTheNextStart() {
        string dir = Play.NewDir();
        Play.WriteSave(dir, null);
        Session s = Play.Load(dir);
        Text music = s.scene.menu.musicButton.GetComponentInChildren<Text>();
        s.Do("menu");
        s.Do("options");
        Assert.Equal("Music ON", music.text);
        s.Do("languages");
        s.Do("lang 1");
        // Language 1 rewrites the same Text component in place, so the reference taken before the
        // change shows the German label.
        Assert.Equal("Musik AN", music.text);

        // A new load finds a new button whose text is already in the saved language.
        s = Play.Load(dir);
        s.Do("menu");
        s.Do("options");
        Assert.Equal("Musik AN", s.scene.menu.musicButton.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void Reset_NoKeepsTheGameAndYesStartsANewOne() {
        // Total 12 is bet 3 × 4 lines, consistent so the status can be compared after no.
        Session s = Play.New(d => { d.coins = 500; d.currentBet = 3; d.lines = 4; d.totalBet = 12; });
        s.Do("menu");
        s.Do("options");
        Assert.Equal("menu reset", Play.Open(s.Do("reset")));
        // no returns to options and leaves coins, bet and lines as they were.
        string status = s.Do("reset no");
        Assert.Equal("menu options", Play.Open(status));
        Assert.Contains("coins 500 | bet 3 | lines 4 | total 12", status);
        s.Do("reset");
        status = s.Do("reset yes");
        // yes restores the defaults and closes the menu.
        Assert.StartsWith("state IDLE | coins 1000 | bet 1 | lines 9 | total 9", status);
        Assert.Equal("none", Play.Open(status));
    }

    [Fact]
    public void Exit_NoReturnsAndYesQuits() {
        Session s = Play.New();
        // esc from IDLE with nothing open asks whether to exit.
        Assert.Equal("exit dialog", Play.Open(s.Do("esc")));
        string status = s.Do("no");
        Assert.Equal("none", Play.Open(status));
        Assert.StartsWith("state IDLE", status);
        s.Do("menu");
        Assert.Equal("exit dialog", Play.Open(s.Do("exit")));
        // Nothing is quit until yes is answered.
        Assert.False(Host.QuitRequested);
        s.Do("yes");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void LostGame_AtNoCoinsAndTheLowestBetYesResetsNoCloses() {
        // Zero coins at the lowest bet, 1 line at bet 1, cannot pay any spin, so the lost game
        // dialog shows at start.
        Session s = Play.New(d => { d.coins = 0; d.lines = 1; d.totalBet = 1; });
        Assert.Equal("lost game dialog", Play.Open(s.Status()));
        Assert.Equal("none", Play.Open(s.Do("no")));
        // Closing it with no leaves the balance at 0, so the next spin brings the dialog back.
        Assert.Equal("lost game dialog", Play.Open(s.Do("spin")));
        string status = s.Do("yes");
        Assert.StartsWith("state IDLE | coins 1000 | bet 1 | lines 9 | total 9", status);
        Assert.Equal("none", Play.Open(status));
    }

    [Fact]
    public void Tutorial_RunsOnTheFirstStartThroughTakeWinThenNeverAgain() {
        string dir = Play.NewDir();
        // A new directory holds no save, so this is a first start and the tutorial runs.
        Session s = Play.Load(dir);
        Assert.Contains("tutorial: Welcome", s.Status());
        // While a tutorial step is up, other buttons are blocked, and the first line of the answer
        // says so.
        Assert.Equal("that button is covered by the tutorial", s.Do("spin").Split('\n')[0]);
        // The words walk the tutorial in the order it asks: four lines presses, four plus presses,
        // a spin and a red guess, with next between steps.
        foreach (string word in new[] { "next", "lines", "lines", "lines", "lines", "plus", "plus", "plus", "plus", "next", "spin", "next", "red" }) {
            s.Do(word);
        }
        Assert.Contains("tutorial: ", s.Status());
        string status = s.Do("take");
        Assert.StartsWith("state IDLE", status);
        Assert.DoesNotContain("tutorial:", status);
        // The tutorial's spin and guess leave a win, so coins end above 1000.
        Assert.True(Play.Value(status, "coins") > 1000);
        Assert.False(GameController.TUTORIAL_ON);

        // showTutorial is saved as false, so the next start skips the tutorial.
        s = Play.Load(dir);
        Assert.DoesNotContain("tutorial:", s.Status());
        Assert.False(PlayerController.Data.showTutorial);
    }

    [Fact]
    public void SaveAndResume_APendingWinComesBackToTake() {
        string dir = Play.NewDir();
        // bet 2 on 9 lines gives a total of 18.
        Play.WriteSave(dir, d => d.currentBet = 2);
        Session s = Play.Load(dir);
        Play.Land(Cherries);
        s.Do("spin");

        s = Play.Load(dir);
        // Reloading returns to the take-win state: 1000 − 18 = 982 coins and 5 × 2 × 9 = 90
        // waiting.
        Assert.StartsWith("state SPINNING_FINISHED_TAKEWIN | coins 982 | bet 2 | lines 9 | total 18 | win 90", s.Status());
        // 982 + 90 = 1072.
        Assert.Contains("coins 1072", s.Do("take"));
    }

    [Fact]
    public void NetworkTime_ComesFromTheTimeServerElseTheDeviceClock() {
        string log;
        Session s;
        long before = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        // A local time server runs only for this one load and is disposed after it.
        using (var server = TimeServer.Server.Start(0)) {
            // Capture returns the log written while the load ran and hands out the session.
            log = Play.Capture(() => Play.Load(Play.NewDir(), server.Url + "time.php", online: true), out s);
        }
        Assert.Contains("INTERNET TIME", log);
        // networkTime is the server's answer, between the moment before the load and now.
        Assert.InRange(NetworkTools.i.networkTime, before, DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
        // The first launch stamps the daily reward time from that network time.
        Assert.InRange(Play.Saved().lastDailyRewardTime, before, NetworkTools.i.networkTime);

        log = Play.Capture(() => Play.Load(Play.NewDir()), out s);
        Assert.Contains("LOCAL TIME", log);
        Assert.DoesNotContain("INTERNET TIME", log);

        // Online, but the server has not answered: the device clock stands in.
        log = Play.Capture(() => Play.Load(Play.NewDir(), online: true), out s);
        Assert.Contains("LOCAL TIME", log);
        // With no answer, the first-launch stamp comes from the device clock.
        Assert.InRange(Play.Saved().lastDailyRewardTime, before, DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
    }

    [Fact]
    public void TopLogoTap_PunchesTheLogoAndPutsItBack() {
        Session s = Play.New();
        RectTransform logo = s.scene.game.topLogo;
        // furthest records the largest vertical move from the start over six frames.
        float start = logo.anchoredPosition.y, furthest = 0;
        s.scene.game.TopLogoTap();
        for (int i = 0; i < 6; i++) {
            Host.Frame();
            furthest = Math.Max(furthest, Math.Abs(logo.anchoredPosition.y - start));
        }
        Assert.True(furthest > 0);
        // After a second the punch is over and the logo is back at its start.
        s.Do("wait 1");
        Assert.Equal(start, logo.anchoredPosition.y);
    }

    [Fact]
    public void FpsMeter_ShowsTheFrameRateAndTheIdleTime() {
        Session s = Play.New();
        s.Do("wait 25");
        // The text holds the frame rate, then the idle time, joined by " : ", and both are parsed
        // with the invariant culture so the decimal point reads the same everywhere.
        string[] parts = s.scene.fpsText.text.Split(" : ");
        Assert.Equal(15f, float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture), 2);
        // After 25 seconds without input, the idle time must be past 20.
        Assert.True(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) > 20f);
    }

    [Fact]
    public void ScreenFit_CanvasAndBlurCameraFollowTheAspect() {
        // A 1080 × 2400 screen is taller than the default, so the scaler matches width (0) and the
        // blur camera is 0.95 wide.
        Session s = Play.Load(Play.NewDir(), width: 1080, height: 2400);
        Assert.Equal(0f, s.scene.canvasScaler.matchWidthOrHeight);
        Assert.Equal(0.95f, s.scene.blurCamera.rect.width, 3);

        // The default size matches height (1) with a blur camera 0.76 wide.
        s = Play.Load(Play.NewDir());
        Assert.Equal(1f, s.scene.canvasScaler.matchWidthOrHeight);
        Assert.Equal(0.76f, s.scene.blurCamera.rect.width, 3);
    }

    [Fact]
    public void FastLineRendererProperties_SetLifeTimeAndTheDefaultGroup() {
        Play.New();
        var line = new FastLineRendererProperties();
        line.SetLifeTime(3f, 1f);
        // SetLifeTime(3, 1) stores the current time in x, the second argument in y, the first in z
        // and 0 in w.
        Assert.Equal(new Vector4(Time.timeSinceLevelLoad, 1f, 3f, 0f), line.LifeTime);
        // With one argument, y becomes 0 and z takes the value.
        line.SetLifeTime(2f);
        Assert.Equal(0f, line.LifeTime.y);
        Assert.Equal(2f, line.LifeTime.z);

        LineGroupList group = LineGroupList.Default();
        Assert.Equal(2f, group.LineRadius);
        Assert.Equal(FastLineRendererLineJoin.Round, group.LineJoin);
        Assert.True(group.Continuous && group.AddStartCap && group.AddEndCap);
        // Points starts null rather than as an empty list.
        Assert.Null(group.Points);
    }
}
