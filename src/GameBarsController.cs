/*
 * Runs a three-reel, three-row slot board. startSpinning draws the nine next symbols by weight,
 * keeping held reels and forcing a middle-row win in the tutorial. Update then reveals them reel
 * by reel on spin time that leaves out pauses, and switches the game to SPINNING_FINISHED.
 * checkAllPatterns scores the active paylines into GameController.Game's win multipliers and
 * lights the winning cells through AnimationScriptItem. checkForScatter and checkForChests count
 * special symbols anywhere on the board. Cells only take a copy of a symbol's type and sprite;
 * symbols is the weighted table they are drawn from.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameBarsController : MonoBehaviour {

    public bool BONUS_GAME;

    // index = reel * 3 + row, row 0 top
    public ItemDefinition[] cells;
    // one per real symbol, SCATTER..MELON
    public ItemDefinition[] symbols;
    // index 0 = payline 1
    public GameObject[] paylines;
    public Canvas paylinesCanvas;

    // The row on reels 1, 2, 3 for each payline.
    static readonly int[,] PAYLINE_ROWS = {
        { 1, 1, 1 }, { 0, 0, 0 }, { 2, 2, 2 },
        { 0, 1, 2 }, { 2, 1, 0 }, { 0, 1, 0 },
        { 2, 1, 2 }, { 1, 0, 1 }, { 1, 2, 1 }
    };

    // Spin time at which each reel stops, one after another.
    static readonly float[] REEL_STOP_TIMES = { 1.0f, 1.4f, 1.8f };

    // The symbols each cell shows once its reel stops.
    private ItemDefinition[] nextSymbols = new ItemDefinition[9];

    // 3 = not spinning.
    private int stoppedReels = 3;

    /// <summary>
    /// Fills every cell with a fresh weighted draw, tutorial filter off; stoppedReels is left as it
    /// is, so Update does not treat this as a spin.
    /// </summary>
    public void wakeUpRigidBodies() {
        for (int i = 0; i < cells.Length; i++) {
            showSymbol(cells[i], drawSymbol(false));
        }
    }

    public void startSpinning() {
        // Update measures each reel's stop time from this moment, minus the paused time.
        GameController.startSpinTime = Time.time;
        // onHideSubmenu only ever adds to it, so it counts this spin's pauses from zero.
        GameController.wholePauseTime = 0;
        GameController.changeGameState(GameState.SPINNING);

        // Free spins chain without passing IDLE, so the last spin's marks are cleared here.
        stopAllItemAnimations();
        showActivePaylines();

        bool tutorial = GameController.TUTORIAL_ON;
        for (int reel = 0; reel < 3; reel++) {
            for (int row = 0; row < 3; row++) {
                // cells is reel-major, so reel 2's middle row is index 1 * 3 + 1 = 4.
                int i = reel * 3 + row;
                // A held reel keeps what it shows.
                nextSymbols[i] = GameController.holdStates[reel] ? symbolOf(cells[i].type) : drawSymbol(tutorial);
            }
        }

        // The tutorial waits for a win, so payline 1 (the middle row) always pays.
        if (tutorial) {
            // One draw with the tutorial filter, so never SCATTER or CHEST, copied to indexes 1, 4
            // and 7, the middle cell of each reel; this also overrides a held reel's middle cell.
            ItemDefinition winning = drawSymbol(true);
            for (int reel = 0; reel < 3; reel++) {
                nextSymbols[reel * 3 + 1] = winning;
            }
        }

        // Arms Update, which shows reel 1 once spin time reaches 1.0.
        stoppedReels = 0;
    }

    void Update() {
        // Time in the menu or paytable is not spin time: the reels wait in any other state.
        if (stoppedReels >= 3 || GameController.currentState != GameState.SPINNING) {
            return;
        }

        // Example: spin started at Time.time 10 and spent 0.5 s paused in a submenu; at 11.6
        // spinTime is 1.1, so reel 1 stops and reel 2 waits for 1.4.
        float spinTime = Time.time - GameController.startSpinTime - GameController.wholePauseTime;
        // A loop, not a single check, so one long frame can stop several reels at once: spinTime
        // 1.9 stops all three in the same Update.
        while (stoppedReels < 3 && spinTime >= REEL_STOP_TIMES[stoppedReels]) {
            for (int row = 0; row < 3; row++) {
                int i = stoppedReels * 3 + row;
                showSymbol(cells[i], nextSymbols[i]);
            }
            stoppedReels++;
        }

        // Last, as the new state may start the next spin at once (free spins).
        if (stoppedReels == 3) {
            GameController.changeGameState(GameState.SPINNING_FINISHED);
        }
    }

    /// <summary>
    /// Weighted draw: r is uniform in [0, sum) and walks the allowed symbols, subtracting each
    /// probability until it drops below zero. With weights 1 and 3 and r = 2.5, 2.5 - 1 = 1.5 and
    /// then 1.5 - 3 = -1.5, so the second symbol is chosen.
    /// </summary>
    private ItemDefinition drawSymbol(bool tutorial) {
        float sum = 0;
        foreach (ItemDefinition s in symbols) {
            if (canDraw(s, tutorial)) {
                sum += s.probability;
            }
        }

        double r = GameController.random.NextDouble() * sum;
        ItemDefinition last = null;
        foreach (ItemDefinition s in symbols) {
            if (!canDraw(s, tutorial)) {
                continue;
            }
            last = s;
            r -= s.probability;
            if (r < 0) {
                return s;
            }
        }
        // Reached when float rounding leaves r at or above zero after the last allowed symbol; it
        // returns that symbol, or null when no symbol was allowed.
        return last;
    }

    // The tutorial spin has no free spins or bonus game.
    private bool canDraw(ItemDefinition s, bool tutorial) {
        return !tutorial || (s.type != ItemDefinition.ItemType.SCATTER && s.type != ItemDefinition.ItemType.CHEST);
    }

    /// <summary>
    /// Linear search by type; a type with no entry in symbols falls back to the first symbol.
    /// </summary>
    private ItemDefinition symbolOf(ItemDefinition.ItemType type) {
        foreach (ItemDefinition s in symbols) {
            if (s.type == type) {
                return s;
            }
        }
        return symbols[0];
    }

    /// <summary>
    /// The cell takes the symbol's type, which scoring and counting read, and its sprite, which is
    /// what shows; the cell object itself stays in place.
    /// </summary>
    private void showSymbol(ItemDefinition cell, ItemDefinition symbol) {
        cell.type = symbol.type;
        cell.GetComponent<Image>().sprite = symbol.GetComponent<Image>().sprite;
    }

    private void showActivePaylines() {
        for (int i = 0; i < paylines.Length; i++) {
            paylines[i].SetActive(i < PlayerController.Data.lines);
        }
    }

    /// <summary>
    /// The bet total is recomputed before the texts reload, so the total bet text shows the value
    /// for the new line count.
    /// </summary>
    public void selectActivePaylines() {
        showActivePaylines();
        PlayerController.Player.recalculateValues();
        TextController.Texts.reloadCoinsValues();
    }

    public void cyclePaylines() {
        PlayerController.Data.lines++;
        // Wraps 9 back to 1, matching the nine rows of PAYLINE_ROWS.
        if (PlayerController.Data.lines > 9) {
            PlayerController.Data.lines = 1;
        }
        selectActivePaylines();
    }

    /// <summary>
    /// n is 1-based; with show false, or an n outside 1 to paylines.Length, every payline is
    /// hidden.
    /// </summary>
    public void selectSinglePayline(int n, bool show) {
        for (int i = 0; i < paylines.Length; i++) {
            paylines[i].SetActive(show && i == n - 1);
        }
    }

    public void deselectAllPaylines() {
        for (int i = 0; i < paylines.Length; i++) {
            paylines[i].SetActive(false);
        }
    }

    /// <summary>
    /// Gives the payline canvas its own sorting on the Tutorial layer; bringPaylinesBack returns it
    /// to Default and to inherited sorting.
    /// </summary>
    public void bringPaylinesToFront() {
        paylinesCanvas.overrideSorting = true;
        paylinesCanvas.sortingLayerName = "Tutorial";
    }

    public void bringPaylinesBack() {
        paylinesCanvas.sortingLayerName = "Default";
        paylinesCanvas.overrideSorting = false;
    }

    /// <summary>
    /// Only the first lines paylines are scored. Each paying line adds to CURRENT_WIN_MULTIPLIER
    /// and may raise CURRENT_WIN_MAX_SINGLE_MUL, and neither is reset here. Example: payline 1 with
    /// three LEMON (8) and payline 4 with CHERRY, WILD, CHERRY (5) add 13, with a single maximum of
    /// 8.
    /// </summary>
    public void checkAllPatterns() {
        bool[] won = new bool[9];
        bool anyWin = false;

        for (int line = 0; line < PlayerController.Data.lines; line++) {
            ItemDefinition.ItemType lineType = lineResult(line);
            if (lineType == ItemDefinition.ItemType.UNDEFINED) {
                continue;
            }

            int mul = multiplier(lineType);
            Log.l("Payline " + (line + 1) + ": " + lineType + " x" + mul);
            GameController.Game.CURRENT_WIN_MULTIPLIER += mul;
            if (mul > GameController.Game.CURRENT_WIN_MAX_SINGLE_MUL) {
                GameController.Game.CURRENT_WIN_MAX_SINGLE_MUL = mul;
            }
            won[line] = true;
            anyWin = true;
        }

        // With no win, the paylines stay as startSpinning showed them.
        if (!anyWin) {
            return;
        }

        for (int line = 0; line < paylines.Length; line++) {
            // Only winning lines stay visible, and their three cells are lit; a cell on two
            // winning lines is lit twice, to the same effect.
            paylines[line].SetActive(won[line]);
            if (won[line]) {
                for (int reel = 0; reel < 3; reel++) {
                    cells[reel * 3 + PAYLINE_ROWS[line, reel]].GetComponent<AnimationScriptItem>().setOnState();
                }
            }
        }
    }

    // The paying type of a line, or UNDEFINED when it does not pay.
    private ItemDefinition.ItemType lineResult(int line) {
        // UNDEFINED while only wilds have been seen.
        ItemDefinition.ItemType lineType = ItemDefinition.ItemType.UNDEFINED;

        for (int reel = 0; reel < 3; reel++) {
            ItemDefinition.ItemType t = cells[reel * 3 + PAYLINE_ROWS[line, reel]].type;

            // Scatter and chest never pay on a line, even beside wilds; they count anywhere
            // through countCells.
            if (t == ItemDefinition.ItemType.SCATTER || t == ItemDefinition.ItemType.CHEST) {
                return ItemDefinition.ItemType.UNDEFINED;
            }
            if (t == ItemDefinition.ItemType.WILD || t == lineType) {
                continue;
            }
            if (lineType == ItemDefinition.ItemType.UNDEFINED) {
                lineType = t;
            } else if (isBar(t) && (isBar(lineType) || lineType == ItemDefinition.ItemType.ANY_BAR_TYPE)) {
                lineType = ItemDefinition.ItemType.ANY_BAR_TYPE;
            } else {
                return ItemDefinition.ItemType.UNDEFINED;
            }
        }

        // Only three wilds get here, and they pay as WILD, the highest multiplier; WILD, WILD,
        // LEMON pays as LEMON.
        if (lineType == ItemDefinition.ItemType.UNDEFINED) {
            return ItemDefinition.ItemType.WILD;
        }
        return lineType;
    }

    private bool isBar(ItemDefinition.ItemType t) {
        return t == ItemDefinition.ItemType.BAR1 || t == ItemDefinition.ItemType.BAR2 || t == ItemDefinition.ItemType.BAR3;
    }

    /// <summary>
    /// Multiplier per paying line type; any other type gives 0.
    /// </summary>
    private int multiplier(ItemDefinition.ItemType t) {
        switch (t) {
            case ItemDefinition.ItemType.WILD:
                return 100;
            case ItemDefinition.ItemType.BAR3:
                return 50;
            case ItemDefinition.ItemType.BAR2:
                return 30;
            case ItemDefinition.ItemType.BAR1:
                return 25;
            case ItemDefinition.ItemType.MELON:
                return 20;
            case ItemDefinition.ItemType.PINEAPPLE:
                return 15;
            case ItemDefinition.ItemType.ANY_BAR_TYPE:
                return 10;
            case ItemDefinition.ItemType.PLUM:
                return 10;
            case ItemDefinition.ItemType.LEMON:
                return 8;
            case ItemDefinition.ItemType.CHERRY:
                return 5;
            default:
                return 0;
        }
    }

    public void stopAllItemAnimations() {
        for (int i = 0; i < cells.Length; i++) {
            cells[i].GetComponent<AnimationScriptItem>().setOffState();
        }
    }

    public void checkForScatter() {
        // Counted over all nine cells, not along paylines and not limited to the active line
        // count.
        if (countCells(ItemDefinition.ItemType.SCATTER) >= 3) {
            Log.l("Scatter: free spins");
            GameController.Game.setNumberOfFreeSpins(5);
        }
    }

    public void checkForChests() {
        if (countCells(ItemDefinition.ItemType.CHEST) >= 3) {
            Log.l("Chests: bonus game");
            // Only raises the flag; this class never lowers it.
            BONUS_GAME = true;
        }
    }

    private int countCells(ItemDefinition.ItemType type) {
        int n = 0;
        for (int i = 0; i < cells.Length; i++) {
            if (cells[i].type == type) {
                n++;
            }
        }
        return n;
    }
}
