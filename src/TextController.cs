/*
 * Holds the UI texts for coins, win, bet, lines, total bet and free spins, reached through the
 * static Texts set in Awake. reloadCoinsValues copies PlayerData as stored, so callers recompute
 * totalBet before it; the free-spins text is set on its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextController : MonoBehaviour {
    public static TextController Texts;

    public Text coinsText;
    public Text winText;
    public Text betText;
    public Text linesText;
    public Text totalBetText;
    public Text freeSpinsText;

    void Awake() {
        Texts = this;
    }

    public void reloadCoinsValues() {
        coinsText.text = PlayerController.Data.coins.ToString();
        winText.text = PlayerController.Data.currentWin.ToString();
        betText.text = PlayerController.Data.currentBet.ToString();
        linesText.text = PlayerController.Data.lines.ToString();
        totalBetText.text = PlayerController.Data.totalBet.ToString();
    }

    public void setFreeSpinsTextValue(int n) {
        freeSpinsText.text = n.ToString();
    }
}
