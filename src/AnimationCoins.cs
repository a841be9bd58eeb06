using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimationCoins : MonoBehaviour {
    public Image[] coins;
    public Canvas coinsCanvas;

    private const float MOVE_TIME = 0.4f;
    private const float COIN_DELAY = 0.08f;

    private Transform from;
    private Transform to;

    void Awake() {
        // Coins are only seen while they fly.
        foreach (Image coin in coins) {
            coin.enabled = false;
        }
    }

    public void AdjustWaypoints(Transform from, Transform to) {
        this.from = from;
        this.to = to;
    }

    public void animateAllCoins() {
        for (int i = 0; i < coins.Length; i++) {
            Image coin = coins[i];
            coin.transform.position = from.position;
            coin.enabled = true;
            // Each coin leaves a little after the one before, so they fly as a stream.
            coin.transform.DOMove(to.position, MOVE_TIME).SetDelay(i * COIN_DELAY).OnComplete(() => {
                coin.enabled = false;
            });
        }
    }

    // Lifts the coins above the tutorial overlay while the tutorial shows take win.
    public void bringToTutorial() {
        coinsCanvas.overrideSorting = true;
        coinsCanvas.sortingLayerName = "Tutorial";
    }

    public void sendBack() {
        coinsCanvas.sortingLayerName = "Default";
        coinsCanvas.overrideSorting = false;
    }
}
