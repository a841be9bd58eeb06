/*
 * Runs a bonus pick-a-chest round. showChestsWindow sets coin values from the current bet and
 * animates the window in. chestSelected opens the clicked chest and claims its drawn prize, then
 * openRest reveals the other chests without claiming, and the last chest revealed closes every
 * chest and hides the window. Prizes come from getRandomWin, which uses up entries in count tables
 * that showWindowDelayed refills, so a drawn entry is gone for the rest of the round.
 * canOpenChest, selectedChestID and coinId are shared by these coroutines, and hideChestsWindow
 * picks the next game state from the current win.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
public class ChestsController : MonoBehaviour {

    /// <summary>
    /// Count per prize type, indexed by the numbers openChest switches on: 1 and 2 free spins, 3
    /// nothing, 4 coins. Draws use indices 1 to 4 only, so entry 0 is never picked; six prizes in
    /// total, three of them coins.
    /// </summary>
    int[] winTypeDistribution = { /* no win */ 0, /* free spins 3 */ 1, /* free spins 5 */ 1, /* nothing */ 1, /* monetary reward */ 3 };
    /// <summary>
    /// One count per COIN_VALUES slot, so across four coin draws each value comes out exactly once.
    /// </summary>
    int[] winCoinsDistribution = { 1, 1, 1, 1 };
   

    public RectTransform[] chests;
    public Image[] rewardImg;
    public Sprite[] rewardBackgroundSprites;
    public ParticleSystem winChestParticle;

    /// <summary>
    /// Replaced by assignCoinValues from the bet tier each time the window is shown;
    /// winCoinsDistribution indexes it.
    /// </summary>
    int[] COIN_VALUES = { 100, 300, 500, 800 };

    Transform thisTransform;
    int selectedChestID;
    public Sprite[] chestOpenAnimation;

    public AudioSource openSound;
    public AudioSource loseSound;
    public GameObject chestWindow;
    public GameObject background;
    Image[] chestsImg;

    void Awake() {
        thisTransform = transform;
        winChestParticle.Stop();
        // Caches each chest's Image at the same index so the open and close animations can swap
        // sprites by chest ID.
        chestsImg = new Image[chests.Length];
        for (int i = 0; i < chestsImg.Length; ++i) {
            chestsImg[i] = chests[i].GetComponent<Image>();
        }
    }

    void Start () {
        // Both start at zero scale so the tweens in showWindowDelayed grow them to full size.
        background.transform.localScale = new Vector3(0, 0, 0);
        chestWindow.transform.localScale = new Vector3(0, 0, 0);
    }

    bool canOpenChest = true;

    public void showChestsWindow () {
        // Re-arms the one-pick guard that openSelected clears.
        canOpenChest = true;

        assignCoinValues();

        for (int i = 0; i < chests.Length; ++i) {
            // Hides each reward image until its chest opens; the loop runs over chests.Length, so
            // rewardImg needs at least that many entries.
            rewardImg[i].rectTransform.localScale = Vector3.zero;
        }
        StartCoroutine(showWindowDelayed());
    }

    void assignCoinValues() {
        // Tiers are below 50, 50 to 99, 100 to 499, and 500 up; a bet of 75 gives 150, 450, 750
        // and 1200.
        if (PlayerController.Data.currentBet < 50)
        {
            COIN_VALUES = new int[] { 100, 300, 500, 800 };
        }
        else if(PlayerController.Data.currentBet >= 50 && PlayerController.Data.currentBet < 100)
        {
            COIN_VALUES = new int[] { 150, 450, 750, 1200 };
        }
        else if (PlayerController.Data.currentBet >= 100 && PlayerController.Data.currentBet < 500)
        {
            COIN_VALUES = new int[] { 200, 600, 1000, 1600 };
        }
        else if (PlayerController.Data.currentBet >= 500)
        {
            COIN_VALUES = new int[] { 400, 1200, 2000, 3200 };
        }
    }

    IEnumerator showWindowDelayed() {
        // After the delay it waits frame by frame while the paytable window is active, and checks
        // again before the chest window grows.
        yield return new WaitForSeconds(1.65f);
        while (GameController.Game.paytablePaylinesWindow.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }
        thisTransform.position = new Vector3(0, 0, 0);
        yield return new WaitForSeconds(0.05f);
        background.transform.DOScaleX(1, 0.05f).SetEase(Ease.Linear);
        background.transform.DOScaleY(1, 0.05f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.05f);
        while (GameController.Game.paytablePaylinesWindow.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }
        chestWindow.transform.DOScaleX(1, 0.3f).SetEase(Ease.Linear);
        chestWindow.transform.DOScaleY(1, 0.3f).SetEase(Ease.Linear).OnComplete(() => {
            thisTransform.position = new Vector3(0, 0, 0);
        });

        // Refills both prize tables for the new round once the window has begun to grow.
        winTypeDistribution= new int[] { /* no win */ 0, /* free spins 3 */ 1, /* free spins 5 */ 1, /* nothing */ 1, /* monetary reward */ 3 };
        winCoinsDistribution= new int[] { 1, 1, 1, 1 };
    }

    public void hideChestsWindow() {
        GameController.Game.gameBarsController.BONUS_GAME = false;

        background.transform.DOScaleX(0, 0.05f).SetEase(Ease.Linear);
        background.transform.DOScaleY(0, 0.05f).SetEase(Ease.Linear);

        chestWindow.transform.DOScaleX(0, 0.2f).SetEase(Ease.Linear);
        // Once the shrink ends, the object moves to x -6.6667 and the game goes to
        // SPINNING_FINISHED_TAKEWIN when currentWin is positive, else IDLE.
        chestWindow.transform.DOScaleY(0, 0.2f).SetEase(Ease.Linear).OnComplete(() => {
            thisTransform.position = new Vector3(-6.6667f, 0, 0);
            if (PlayerController.Data.currentWin > 0) {
                GameController.changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
            } else {
                GameController.changeGameState(GameState.IDLE);
            }
        });
        winChestParticle.Stop();
    }


    /// <summary>
    /// Draws an index in [bottom, top), since Next excludes top, redraws until it lands on a
    /// nonzero count, then uses one up. At least one count in the range must be positive or the
    /// loop never ends. With counts 1, 1, 1, 3 at indices 1 to 4, drawing 4 leaves 2 there.
    /// </summary>
    int getRandomWin(int[] winDistribution, int bottom, int top)
    {
        int index = GameController.random.Next(bottom, top);
        while (winDistribution[index] == 0) {
            index = GameController.random.Next(bottom, top);
        }
        winDistribution[index]--;
        return index;
    }

    IEnumerator OpenSingleChestAnimation_Coroutine(int chestID) {
        // Eight frames, 0 to 7, 0.03 s apart, so chestOpenAnimation needs at least eight sprites.
        for (int i = 0; i <= 7; ++i) {
            chestsImg[chestID].sprite = chestOpenAnimation[i];
            yield return new WaitForSeconds(0.03f);
        }
    }

    void OpenSingleChest(int chestID) {
        StartCoroutine(OpenSingleChestAnimation_Coroutine(chestID));
    }

    IEnumerator CloseSingleChestAnimation_Coroutine(int chestID) {
        // Plays the same frames backward, one per rendered frame.
        for (int i = 7; i >= 0; --i) {
            chestsImg[chestID].sprite = chestOpenAnimation[i];
            yield return null;
        }
    }
    void CloseSingleChest(int chestID) {
        rewardImg[chestID].rectTransform.DOScale(0, 0.1f).SetEase(Ease.Linear);
        StartCoroutine(CloseSingleChestAnimation_Coroutine(chestID));
    }

    /// <summary>
    /// Opens one chest. The clicked one draws a prize, shows it, claims it and then starts
    /// openRest; the others only show a drawn prize. Each call draws a type, so the revealed chests
    /// use up the counts left in the table.
    /// </summary>
    IEnumerator openChest(int chestID, bool clickedChest) {
        GameController.canPause = false;
        // Indices 1 to 4 match the switch cases below.
        int randWinType = getRandomWin(winTypeDistribution, 1, 5);

        if (clickedChest || selectedChestID != chestID) {
            openSound.Play();

            if (clickedChest) {
                OpenSingleChest(chestID);
                rewardImg[chestID].rectTransform.DOScale(1, 0.2f).SetDelay(0.1f).SetEase(Ease.OutQuad);
            } else {
                OpenSingleChest(chestID);
                rewardImg[chestID].rectTransform.DOScale(1, 0.2f).SetDelay(0.1f).SetEase(Ease.OutQuad);
            }

            switch (randWinType) {
                case 1:
                    // free spins certificate 3
                    rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = "3";
                    rewardImg[chestID].sprite = rewardBackgroundSprites[2];
                    break;
                case 2:
                    // free spins certificate 5
                    rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = "5";
                    rewardImg[chestID].sprite = rewardBackgroundSprites[2];
                    break;
                case 3:
                    // nothing
                    rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = "";
                    rewardImg[chestID].sprite = rewardBackgroundSprites[0];
                    break;
                case 4:
                    // coins
                    coinId = getRandomWin(winCoinsDistribution, 0, 4);
                    rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = "" + COIN_VALUES[coinId];
                    rewardImg[chestID].sprite = rewardBackgroundSprites[1];
                    break;
            }
            yield return new WaitForSeconds(0.2f);
        }

        if (clickedChest) {
            if (randWinType != 3) {
                // Placed on the picked chest; no effect plays for type 3, which grants nothing.
                winChestParticle.transform.position = chests[selectedChestID].transform.position;
                winChestParticle.transform.GetChild(0).localPosition = new Vector3(-0.01f, 0, 0.464f);
                winChestParticle.Play();
            }
            yield return new WaitForSeconds(0.5f);
            claimWinById(randWinType);

            // A coin prize holds for 2.1 s before the other chests open, other prizes for 0.5 s.
            if (randWinType == 4) {
                yield return new WaitForSeconds(2.1f);
            }
            else {
                yield return new WaitForSeconds(0.5f);
            }

            StartCoroutine(openRest());
        }

        else if (chestID == (selectedChestID == chests.Length - 1 ? chests.Length - 2 : chests.Length - 1)) {
            yield return new WaitForSeconds(1.4f);
            closeAllChests();
            yield return new WaitForSeconds(0.5f);
            hideChestsWindow();
        }
    }

    IEnumerator openRest() {
        // Starts each unpicked chest one frame apart, so the closing chest in openChest is started
        // last.
        for (int i = 0; i < chests.Length; ++i) {
            if (selectedChestID != i) {
                StartCoroutine(openChest(i, false));
            }

            yield return new WaitForEndOfFrame();
        }
    }

    

    int coinId;

    void closeAllChests() {
        openSound.Play();
        for (int i = 0; i < chests.Length; i++) {
            CloseSingleChest(i);
        }
    }

    /// <summary>
    /// Applies a prize type: 3 or 5 free spins, or coins from the slot openChest stored in coinId.
    /// Returns true when something is granted; type 3 plays the lose sound and returns false, as
    /// does any other type.
    /// </summary>
    bool claimWinById(int winID) {
        switch (winID) {
            case 1:
                GameController.Game.setNumberOfFreeSpins(3);
                break;
            case 2:
                GameController.Game.setNumberOfFreeSpins(5);
                break;
            case 3:
                loseSound.Play();
                return false;
            case 4:
                Log.l("Win: " + COIN_VALUES[coinId]);
                GameController.Game.chestsAddCoins(COIN_VALUES[coinId]);
                break;
            default:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Accepts only the first pick after showChestsWindow resets canOpenChest.
    /// </summary>
    void openSelected(int chestID) {
        if (canOpenChest) {
            selectedChestID = chestID;
            canOpenChest = false;
            StartCoroutine(openChest(chestID, true));
        }
    }

    public void chestSelected(int i) {
        openSelected(i);
    }
}
