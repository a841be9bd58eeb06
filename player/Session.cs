// The host's part: loads the scene, turns typed words into taps on its buttons, runs simulated
// frames and reads the status off the screen's own objects. The tests drive the same class.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The constructor is private, so a Session exists only through Load, after its scene is built and
/// the first step has run.
/// </summary>
public class Session {
    /// <summary>
    /// This much simulated time runs after loading, after every press or hold, after "esc", and for
    /// "wait" without a number.
    /// </summary>
    public const float StepSeconds = 5f;
    public readonly Scene scene;

    Session(Scene scene) {
        this.scene = scene;
    }

    /// <summary>
    /// Screen size and data path are set before LoadScene. The builder is passed as a callback that
    /// fills the local scene. Five simulated seconds then run, so the first Status already reflects
    /// them.
    /// </summary>
    public static Session Load(string dataDir, string timeUrl, int width = 1080, int height = 1920) {
        Host.Reset();
        Screen.width = width;
        Screen.height = height;
        Application.persistentDataPath = dataDir;
        Scene scene = null;
        Host.LoadScene(() => scene = SceneBuilder.Build(timeUrl));
        Host.Run(StepSeconds);
        return new Session(scene);
    }

    public const string Help = "words: spin, lines, plus [S], minus [S], hold N (1-3), take, red, black, paytable, payline N, back, "
        + "menu, resume, instructions, options, languages, reset, about, exit, lang N (0 en, 1 de, 2 es, 3 fr, 4 it, 5 pt-BR), "
        + "music, sounds, reset yes, reset no, close, yes, no, chest N, daily N, daily close, next, logo, esc, wait S, help";

    // Performs one typed line and returns what the player prints for it.
    public string Do(string line) {
        // Runs of spaces give no empty words, so a blank line just returns the status.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return Status();
        }
        if (words[0] == "help") {
            return Help;
        }
        string refused = Perform(words);
        // A refusal is printed above the status; the status itself is always printed.
        return refused == null ? Status() : refused + "\n" + Status();
    }

    /// <summary>
    /// The second word is parsed in the invariant culture, so "plus 1.5" gives 1.5. A missing or
    /// unparsable number gives the fallback.
    /// </summary>
    float Number(string[] words, float fallback) {
        return words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : fallback;
    }

    // Returns null when the word was done, else why it wasn't.
    string Perform(string[] words) {
        GameController game = scene.game;
        MenuController menu = scene.menu;
        // The cast truncates, so "hold 2.7" becomes 2 and "hold 0.5" becomes 0, which is rejected.
        // With no number, n is -1 and fails every range check.
        int n = (int)Number(words, -1);
        string second = words.Length > 1 ? words[1] : "";
        switch (words[0]) {
            case "spin": return Tap(game.spinButton, game.OnClickSpin);
            case "lines": return Tap(game.lineButton, game.OnLineClicked);
            case "take": return Tap(game.takeWinButton, game.OnTakeWinClick);
            case "red": return Tap(game.redButton, game.OnRedClicked);
            case "black": return Tap(game.blackButton, game.OnBlackClicked);
            // The hold time defaults to 0, so "plus" alone presses and releases with no frame in
            // between, then runs one step.
            case "plus": return Hold(game.plusButton, Number(words, 0), game.OnPlusPressed, game.OnPlusReleased);
            case "minus": return Hold(game.minusButton, Number(words, 0), game.OnMinusPressed, game.OnMinusReleased);
            case "hold":
                if (n == 1) return Tap(game.hold0button, game.OnHold0Clicked);
                if (n == 2) return Tap(game.hold1button, game.OnHold1Clicked);
                if (n == 3) return Tap(game.hold2button, game.OnHold2Clicked);
                return "hold takes a reel, 1 to 3";
            case "paytable": return Tap(game.paytableButton, game.OnPaytableClick);
            case "menu": return Tap(game.pauseButton, game.OnPauseClick);
            case "logo": return Tap(game.topLogo.gameObject, game.TopLogoTap);
            case "payline":
                if (n < 1 || n > 9) return "payline takes a line, 1 to 9";
                // The payline and back words skip Cover. They only require the paytable window to
                // be active.
                return OnScreen(game.paytablePaylinesWindow.activeSelf, "the paytable", () => game.PaylineClicked(n));
            case "back": return OnScreen(game.paytablePaylinesWindow.activeSelf, "the paytable", game.BackFromPaytableClicked);
            // The subState codes match OpenScreens: 0 is the main menu, 1 instructions, 2 options,
            // 21 languages, 22 about and 23 the reset question.
            case "resume": return OnMenu(0, menu.OnResumeClicked);
            case "instructions": return OnMenu(0, menu.OnInstructionClicked);
            case "options": return OnMenu(0, menu.OnOptionsClicked);
            case "exit": return OnMenu(0, menu.OnExitClicked);
            case "languages": return OnMenu(2, menu.OnLanguagesClicked);
            case "about": return OnMenu(2, menu.OnAboutClicked);
            case "music": return OnMenu(2, menu.OnMusicClicked);
            case "sounds": return OnMenu(2, menu.OnSoundsClicked);
            case "reset":
                // "reset yes" and "reset no" answer the question at subState 23. A bare "reset"
                // opens that question from the options page.
                if (second == "yes" || second == "no") return OnMenu(23, () => menu.resetClicked(second == "yes"));
                return OnMenu(2, menu.OnResetClicked);
            case "lang":
                if (n < 0 || n > 5) return "lang takes 0 to 5";
                return OnMenu(21, () => menu.OnChangeLanguage(n));
            case "close":
                // The page to close is chosen from the current subState. At 0 or 23 nothing
                // closes.
                if (menu.subState == 1) return OnMenu(1, menu.hideInstructions);
                if (menu.subState == 21) return OnMenu(21, menu.hideLanguages);
                if (menu.subState == 22) return OnMenu(22, menu.hideAbout);
                if (menu.subState == 2) return OnMenu(2, menu.OnOptionsBackClicked);
                return "no menu screen to close";
            case "yes":
            case "no":
                bool yes = words[0] == "yes";
                // The exit dialog is checked first, so if both dialogs are active, the answer goes
                // to the exit dialog.
                if (game.exitGameWindow.activeSelf) return Press(yes ? game.yesExitGame : game.noExitGame);
                if (game.lostGameWindow.activeSelf) return Press(yes ? game.yesResetLostGame : game.noResetLostGame);
                return "no dialog is open";
            case "chest":
                // The range comes from the array, so with 6 chests "chest 6" is accepted and
                // reaches index 5.
                if (n < 1 || n > scene.chests.chests.Length) return "chest takes 1 to " + scene.chests.chests.Length;
                return OnScreen(Shown(scene.chests.chestWindow), "the chests", () => scene.chests.chestSelected(n - 1));
            case "daily":
                if (second == "close") return OnScreen(Shown(scene.daily.chestWindow), "the daily rewards", scene.daily.OnDialogClicked);
                if (n < 1 || n > 15) return "daily takes 1 to 15, or close";
                return OnScreen(Shown(scene.daily.chestWindow), "the daily rewards", () => scene.daily.chestSelected(n - 1));
            case "next":
                // Both the dialog and its button must be active in the hierarchy, not just set
                // active themselves.
                if (!game.tutorialDialog.activeInHierarchy || !game.tutorialDialogButton.activeInHierarchy) {
                    return "the tutorial shows no next button now";
                }
                return Press(game.TutorialClick);
            case "esc":
                // Escape bypasses Cover. It sets the key-up state in Input and then runs one step.
                Input.SetKeyUp(KeyCode.Escape);
                Host.Run(StepSeconds);
                return null;
            case "wait":
                Host.Run(Number(words, StepSeconds));
                return null;
            default:
                return "unknown word; " + Help;
        }
    }

    /// <summary>
    /// The chest and daily windows count as shown while their x scale is positive, whatever their
    /// active state.
    /// </summary>
    static bool Shown(GameObject window) {
        return window.transform.localScale.x > 0f;
    }

    string OnScreen(bool open, string what, Action handler) {
        return open ? Press(handler) : what + " is not open";
    }

    /// <summary>
    /// The menu window must be active and its current subState must be exactly the one the button
    /// belongs to.
    /// </summary>
    string OnMenu(int subState, Action handler) {
        if (!scene.game.menuWindow.activeSelf) {
            return "the menu is not open";
        }
        return scene.menu.subState == subState ? Press(handler) : "that button is not on this menu screen";
    }

    // A tap on one of the main screen's buttons: windows and the tutorial overlay cover them,
    // but a button the tutorial lifts onto its own sorting layer stays reachable.
    string Tap(GameObject button, Action handler) {
        string cover = Cover(button);
        return cover ?? Press(handler);
    }

    /// <summary>
    /// The simulated touch is set again before every frame until Time.time reaches the end. The
    /// loop stops early if the game quits. A zero hold time runs no frames.
    /// </summary>
    string Hold(GameObject button, float seconds, Action pressed, Action released) {
        string cover = Cover(button);
        if (cover != null) {
            return cover;
        }
        Input.anyKey = true;
        Input.touchCount = 1;
        pressed();
        float end = Time.time + seconds;
        while (Time.time < end && !Host.QuitRequested) {
            Input.anyKey = true;
            Input.touchCount = 1;
            Host.Frame();
        }
        released();
        Host.Run(StepSeconds);
        return null;
    }

    /// <summary>
    /// Any open screen blocks the tap first, and the message names the first one in OpenScreens
    /// order. While the tutorial overlay is active, the button's nearest Canvas must override
    /// sorting on the "Tutorial" layer. For example, Plus is judged by the Bet buttons canvas.
    /// </summary>
    string Cover(GameObject button) {
        List<string> open = OpenScreens();
        if (open.Count > 0) {
            return "that button is covered by the " + open[0];
        }
        if (scene.game.tutorialOverlay.activeSelf) {
            Canvas canvas = button.GetComponentInParent<Canvas>();
            if (!canvas || !canvas.overrideSorting || canvas.sortingLayerName != "Tutorial") {
                return "that button is covered by the tutorial";
            }
        }
        return null;
    }

    /// <summary>
    /// The handler is called directly after a simulated touch, then one step runs. Press never
    /// refuses.
    /// </summary>
    string Press(Action handler) {
        Input.anyKey = true;
        Input.touchCount = 1;
        handler();
        Host.Run(StepSeconds);
        return null;
    }

    /// <summary>
    /// The list order is intro, menu and its page, paytable, exit dialog, lost dialog, chests,
    /// daily rewards. This order sets which name Cover reports.
    /// </summary>
    List<string> OpenScreens() {
        GameController game = scene.game;
        var open = new List<string>();
        if (scene.intro.gameObject.activeSelf) open.Add("intro");
        if (game.menuWindow.activeSelf) {
            open.Add("menu");
            switch (scene.menu.subState) {
                case 1: open.Add("instructions"); break;
                case 2: open.Add("options"); break;
                case 21: open.Add("languages"); break;
                case 22: open.Add("about"); break;
                case 23: open.Add("reset"); break;
            }
        }
        if (game.paytablePaylinesWindow.activeSelf) open.Add("paytable");
        if (game.exitGameWindow.activeSelf) open.Add("exit dialog");
        if (game.lostGameWindow.activeSelf) open.Add("lost game dialog");
        if (Shown(scene.chests.chestWindow)) open.Add("chests");
        if (Shown(scene.daily.chestWindow)) open.Add("daily rewards");
        return open;
    }

    public string Status() {
        TextController t = scene.texts;
        string values = "state " + GameController.currentState + " | coins " + t.coinsText.text + " | bet " + t.betText.text
            + " | lines " + t.linesText.text + " | total " + t.totalBetText.text + " | win " + t.winText.text
            + " | free spins " + t.freeSpinsText.text;
        if (scene.game.canHold) values += " | hold offered";
        var held = new List<int>();
        // holdStates is indexed from 0 to 2 but is printed as reels 1 to 3.
        for (int reel = 0; reel < 3; reel++) {
            if (GameController.holdStates[reel]) held.Add(reel + 1);
        }
        if (held.Count > 0) values += " | held " + string.Join(" ", held);
        // Rows top to bottom, each read across reels 1 to 3.
        var rows = new List<string>();
        for (int row = 0; row < 3; row++) {
            var cells = new List<string>();
            for (int reel = 0; reel < 3; reel++) {
                // Row 0 reads cells 0, 3 and 6; row 2 reads cells 2, 5 and 8.
                cells.Add(scene.bars.cells[reel * 3 + row].type.ToString());
            }
            rows.Add(string.Join(" ", cells));
        }
        List<string> open = OpenScreens();
        // The card is added after OpenScreens, so it appears in the status but never covers a tap.
        if (scene.card.cardVisible) open.Add("card");
        string screens = "open: " + (open.Count == 0 ? "none" : string.Join(" ", open));
        if (open.Contains("options")) {
            screens += " | options: " + scene.menu.musicButton.GetComponentInChildren<Text>().text
                + " | " + scene.menu.soundsButton.GetComponentInChildren<Text>().text;
        }
        // The tutorial text shows only while the tutorial is on and its dialog is active.
        if (GameController.TUTORIAL_ON && scene.game.tutorialDialog.activeSelf) {
            screens += " | tutorial: " + scene.game.tutorialDialogText.text;
        }
        // The result has four lines: the values, the reels, the open screens and the fps text.
        return values + "\nreels " + string.Join(" / ", rows) + "\n" + screens + "\nfps " + scene.fpsText.text;
    }
}
