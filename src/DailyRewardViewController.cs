/*
 * Shows a fifteen-chest daily reward calendar in which chest i stands for day i+1.
 * showDailyRewardWindow resets the chests to closed, animates the window in, opens the chests of
 * earlier days without paying and dims those of later days. chestSelected accepts only today's
 * chest, index daysInRow-1, and openChest then reveals its coin value, pays it through getWinById
 * and plays the particle effect. openChest hides the window by itself only on the first day;
 * OnDialogClicked shrinks the dialog and also hides it.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardViewController : MonoBehaviour {

    /// <summary>
    /// Every entry is 4, the coin type, so every opened chest shows a coin value.
    /// </summary>
    int[] REWARDS = { 4, 4, 4, 4, 4, 4, 4, 4, 4,4,4,4,4,4,4 };
    /// <summary>
    /// Coin value per day index; day 3 is index 2, worth 500.
    /// </summary>
    int[] COIN_VALUES = { 100, 300, 500,700,900, 1100, 1300, 1500,1700, 1800,1900, 2000,2100, 2300,2500 };


    public RectTransform[] chests;
    public Image[] rewardImg;
    public Sprite[] rewardBackgroundSprites;
    public ParticleSystem winChestParticle;



    Transform thisTransform;
    int selectedChestID;
    public AudioSource openSound;
    public AudioSource loseSound;
    public GameObject chestWindow;
    public GameObject background;
    public RectTransform dialog;
    public Sprite[] chestOpenAnimation;
    Image[] chestsImg;

    void Awake() {
        thisTransform = transform;

        // The dialog starts at zero scale; OnDialogClicked shrinks it back to zero.
        dialog.localScale = Vector2.zero;
        chestsImg = new Image[chests.Length];

        for (int i = 0; i < chestsImg.Length; ++i) {
            chestsImg[i] = chests[i].GetComponent<Image>();
        }

        winChestParticle.Stop();
    }

    public void OnDialogClicked() {
        dialog.DOScale(0, 0.2f);
        hideChestsWindow();
    } 


    void Start () {
        background.transform.localScale = new Vector3(0, 0, 0);
        chestWindow.transform.localScale = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Grey at 150/255 per channel, used for the chests of future days.
    /// </summary>
    Color dimColor = new Color(150f / 255f, 150f / 255f, 150f / 255f);
    Color normalColor = Color.white;

    void refreshGraphics() {
    }

    void setAllClosed() {
        for (int i = 0; i < chests.Length; ++i) {
            // Frame 0 is the closed sprite; this clears what a previous showing left open.
            chestsImg[i].sprite = chestOpenAnimation[0];
            rewardImg[i].rectTransform.localScale = Vector3.zero;
        }

    }
    /// <summary>
    /// Brings a chest to full scale and tints it along with its index label, the third child of the
    /// chest's parent, and that label's Text; the hierarchy must have that child.
    /// </summary>
    void setChestColor(GameObject chest, Color color) {
        chest.GetComponent<RectTransform>().localScale = Vector3.one;
        chest.GetComponent<Image>().color = color;
        // index label
        chest.transform.parent.GetChild(2).GetComponent<Image>().color = color;
        chest.transform.parent.GetChild(2).GetChild(0).GetComponent<Text>().color = color;
        

    }

    public void showDailyRewardWindow() {

        canOpenChest = true;
        refreshGraphics();
        setAllClosed();

        // Started by method name.
        StartCoroutine("showWindowDelayed");

        // Earlier days open without award, so their values show but nothing is paid; on day 1 this
        // loop doesn't run.
        for (int i = 0; i < PlayerController.Data.daysInRow-1; i++) {
            StartCoroutine(openChest(i, false));
        }

        // Later days are dimmed, while today's chest is left as it is; the fixed bound 15 needs
        // chests to have at least 15 entries.
        for (int i = PlayerController.Data.daysInRow; i < 15; ++i) {
            setChestColor(chests[i].gameObject,dimColor);
        }

    }
    IEnumerator showWindowDelayed() {
        // Shows the window after a fixed 0.2 s, with no wait on other windows.
        yield return new WaitForSeconds(0.2f);
        thisTransform.position = new Vector3(0, 0, 0);
        yield return new WaitForSeconds(0.05f);
        background.transform.DOScaleX(1, 0.05f).SetEase(Ease.Linear);
        background.transform.DOScaleY(1, 0.05f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.05f);
        chestWindow.transform.DOScaleX(1, 0.3f).SetEase(Ease.Linear);
        chestWindow.transform.DOScaleY(1, 0.3f).SetEase(Ease.Linear).OnComplete(() => {
            thisTransform.position = new Vector3(0, 0, 0);
        });
    }

    public void hideChestsWindow() {
        GameController.Game.gameBarsController.BONUS_GAME = false;

        background.transform.DOScaleX(0, 0.05f).SetEase(Ease.Linear);
        background.transform.DOScaleY(0, 0.05f).SetEase(Ease.Linear);

        chestWindow.transform.DOScaleX(0, 0.2f).SetEase(Ease.Linear);
        // Once the shrink ends, the object moves to x -6.6667 and the state becomes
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

    IEnumerator OpenSingleChestAnimation_Coroutine(int chestID) {
        // Same eight frames, here 0.05 s apart.
        for (int i = 0; i <= 7; ++i) {
            chestsImg[chestID].sprite = chestOpenAnimation[i];
            yield return new WaitForSeconds(0.05f);
        }
    }

    void OpenSingleChest(int chestID) {
        StartCoroutine(OpenSingleChestAnimation_Coroutine(chestID));
    }

    IEnumerator CloseSingleChestAnimation_Coroutine(int chestID) {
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
    /// Waits 0.1 s, then plays the open frames and grows the reward image; for the awarded chest it
    /// also plays the sound and waits another 0.1 s. The coin text is written while the image is
    /// still scaling up from zero.
    /// </summary>
    IEnumerator openChest(int chestID, bool award) {
        yield return new WaitForSeconds(0.1f);
       

        if (award) {
            openSound.Play();
            OpenSingleChest(chestID);
            rewardImg[chestID].rectTransform.DOScale(1, 0.25f).SetDelay(0.1f).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(0.1f);
        } else {
            OpenSingleChest(chestID);
            rewardImg[chestID].rectTransform.DOScale(1, 0.25f).SetDelay(0.1f).SetEase(Ease.OutQuad);
        }

        if (REWARDS[chestID] == 4) {// monetary reward
                rewardImg[chestID].transform.GetChild(0).GetComponent<Text>().text = ""+COIN_VALUES[chestID];
                rewardImg[chestID].sprite = rewardBackgroundSprites[1];
            }

        if (award) {
            // getWinById always returns true, so the effect plays for each awarded chest, at
            // selectedChestID, which openSelected set to this chest.
            if (getWinById(chestID)) {
                winChestParticle.transform.position = chests[selectedChestID].transform.position;
                winChestParticle.transform.GetChild(0).localPosition = new Vector3(-0.13f, 0, 0.360f);
                winChestParticle.Play();
            }
        }

        if (award) {
            yield return new WaitForSeconds(1.6f);
            yield return new WaitForSeconds(0.5f);
            // After 2.1 s the window hides itself only when daysInRow is 1.
            if (PlayerController.Data.daysInRow-1 == 0) {
                hideChestsWindow();
            }
            
        }
    }

   

    IEnumerator closeChest(int chestID) {

        for (int j = 2; j >= 0; --j) {
            yield return new WaitForSeconds(0.08f);
            chests[chestID].GetComponentInChildren<Text>().enabled = false;
        }
    }

    void closeAllChests() {

        for (int i = 0; i < chests.Length; i++) {
            if (i == selectedChestID) {
                chests[selectedChestID].transform.DOScale(1, 0.2f).SetEase(Ease.Linear);
            }
            StartCoroutine("closeChest", i);
        }
    }

    bool canOpenChest = true;

    /// <summary>
    /// Pays COIN_VALUES at the chest index through rewardAddCoins and always returns true.
    /// </summary>
    bool getWinById(int chestID) {
        Debug.Log("Win: " + COIN_VALUES[chestID]);

        GameController.Game.rewardAddCoins(COIN_VALUES[chestID]);
        return true;
    }

    void openSelected(int chestID) {
        if (canOpenChest) {
            selectedChestID = chestID;
            canOpenChest = false;
            StartCoroutine(openChest(chestID, true));
        }
    }

    public void chestSelected(int i) {
        // Only today's index is accepted, and openSelected then allows one pick per showing.
        if (i == PlayerController.Data.daysInRow - 1) {
            openSelected(i);
        }
    }

}
