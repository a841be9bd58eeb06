/*
 * Runs a Unity slot-machine screen as a state machine. The static changeGameState records the
 * state being left in previousState, and then each state's entry code starts or stops button
 * animations, resets the holds, or starts the next spin. The button handlers check the current
 * state and the lock flags before they spin, hold, change the bet, guess red or black, or collect
 * a win. Coroutines count coin values up or down frame by frame, set exact totals in
 * PlayerController.Data, and then save. A numbered tutorial moves forward through TutorialClick by
 * lifting one control at a time into the "Tutorial" sorting layer. The static Game reference is
 * set in Awake, so every static call needs Awake to have run first.
 */
using DG.Tweening;
using SmartLocalization;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static members are shared, and static code reaches instance fields through Game, so only the
/// instance whose Awake ran last is driven.
/// </summary>
public class GameController : MonoBehaviour {
    // attributes
    public static GameController Game;
    /// <summary>
    /// changeGameState copies this into previousState before every change, so the two always hold
    /// the current state and the state just left.
    /// </summary>
    public static GameState currentState;
    /// <summary>
    /// Read by the IDLE entry code, delayedSpinStart, setButtonsForNewSpin and onHideSubmenu to
    /// tell what led to the current state.
    /// </summary>
    public static GameState previousState;

    public static System.Random random;

    //intro
    public IntroAnimation intro;

    //buttons
    public GameObject spinButton;
    public GameObject lineButton;
    public GameObject plusButton;
    public GameObject minusButton;
    public GameObject redButton;
    public GameObject blackButton;
    public GameObject pauseButton;

    public GameObject takeWinButton;
    public GameObject hold0button;
    public GameObject hold1button;
    public GameObject hold2button;
    public GameObject paytableButton;
  

    /// <summary>
    /// These are cached in Awake from the matching button objects, so the tutorial and the state
    /// changes can start and stop each blink directly.
    /// </summary>
    private AnimationScriptButton spinButtonAnim;
    private AnimationScriptButton lineButtonAnim;
    private AnimationScriptButton plusButtonAnim;
    private AnimationScriptButton minusButtonAnim;
    private AnimationScriptButton redButtonAnim;
    private AnimationScriptButton blackButtonAnim;
    private AnimationScriptButton takeWinButtonAnim;

    //logo
    public RectTransform topLogo;
    public RectTransform logoLeftGun;
    public RectTransform logoRightGun;

    //animated items
    public GameObject coinsSmallAnim;
    public GameObject freeSpinsTextHolder;

    /// <summary>
    /// Highlighted with setOnState during the coin count animations and set back with setOffState
    /// when the count ends.
    /// </summary>
    public AnimationScriptItem betText;
    public AnimationScriptItem winText;

    //texts
    public AnimationScriptItem lineText;
    public AnimationScriptItem totalText;
    public AnimationScriptItem coinsText;

    /// <summary>
    /// Moved to the "Tutorial" sorting layer at tutorial step 0 and returned to "Default" with
    /// override sorting off when the tutorial ends.
    /// </summary>
    public Canvas commonTextHolder;

    public GameObject card;
    /// <summary>
    /// Its cardVisible flag stops OnTakeWinClick while a card is showing. ShowCard receives the red
    /// or black guess.
    /// </summary>
    private Card cardScript;


    /// <summary>
    /// Plays the coins moving from the win text to the balance text. The tutorial also raises it at
    /// step 10 and sends it back at the end.
    /// </summary>
    private AnimationCoins animationCoins;


    /// <summary>
    /// One of these three logos is shown per win, chosen by the win tier in addWinCoins. addCoins
    /// always uses winLogo.
    /// </summary>
    public GameObject winLogo;
    public GameObject greatWinLogo;
    public GameObject jackpotLogo;

    //tutorial
    public GameObject tutorialOverlay;
    public Text tutorialDialogText;
    public GameObject bubonPanel;
    public GameObject bubonRam;

    //subscreens
    public GameObject chestWindow;
    public GameObject lostGameWindow;
    public GameObject exitGameWindow;
    public GameObject paytablePaylinesWindow;
    public GameObject menuWindow;

    /// <summary>
    /// Its button is found as the second child of the dialog's first child, both in Start and again
    /// lazily in TutorialClick.
    /// </summary>
    public GameObject tutorialDialog;
    public GameObject tutorialDialogButton;
    public GameObject paylineNumbersLeft;
    public GameObject paylineNumbersRight;

    AnimationSubscreen tutorialDialogAnimator;

    public RateUsDialog rateUsDialog;

    //audio source - main audio
    private AudioSource audioSource;
  

    /// <summary>
    /// getCurrentWin multiplies the current bet by this value. Within this class it is only ever
    /// reset to zero, in SpinClickHandle and in setButtonsForNewSpin.
    /// </summary>
    public int CURRENT_WIN_MULTIPLIER;
    /// <summary>
    /// Chooses the win tier in addWinCoins: 100 or more gives the jackpot logo, 25 to 99 the great
    /// win logo, and anything lower the normal logo.
    /// </summary>
    public int CURRENT_WIN_MAX_SINGLE_MUL;

    public static float startSpinTime = 0f;

    /// <summary>
    /// Stored when the paytable, menu or exit dialog opens. onHideSubmenu adds the time since then
    /// to wholePauseTime.
    /// </summary>
    public static float pauseTime = 0f;
    public static float wholePauseTime = 0f;
    /// <summary>
    /// While true, blinking is held back, the Escape key does not open the exit dialog, and several
    /// handlers call TutorialClick at set steps.
    /// </summary>
    public static bool TUTORIAL_ON = false;

    public static Vector2 canvasSize = Vector2.one;

    /// <summary>
    /// HoldClicked does nothing unless this is true. It only becomes true on entering IDLE after a
    /// spin with no win, no free spins left and no hold used on that spin.
    /// </summary>
    public bool canHold;
    public static bool SHOW_RATE_US = false;


    public GameBarsController gameBarsController;
    public ChestsController chestsController;

    public DailyRewardViewController dailyRewardsViewController;

    public Text debugText;

    /// <summary>
    /// The index of the next tutorial step. TutorialClick runs the case for this value and then
    /// adds one. The handlers advance it only at the step they expect.
    /// </summary>
    public static int tutorialState = 0;

    /// <summary>
    /// Drops extra delayedTutorialClick calls while one is already waiting. TutorialClick clears it
    /// as its last action.
    /// </summary>
    private Boolean tutorialLock = false;

    /// <summary>
    /// Keeps the lightUpHoldButtons loop running. SpinClickHandle clears it, and the loop then ends
    /// at its next check at the top.
    /// </summary>
    private Boolean holdAnimControl = false;

    /// <summary>
    /// Set to 1, 2 or 3 by the first win's tier and raised by one on each doubleWin. In doubling
    /// mode it chooses the logo, with 3 or more giving the jackpot logo.
    /// </summary>
    private int numOfCardsInRow = 0;

    /// <summary>
    /// Blocks take-win and the red and black buttons while a win is being moved to the balance. It
    /// is cleared on entering IDLE from a finished-win state.
    /// </summary>
    private Boolean takeWinLock = false;

    private int numberOfWins = 0;

    /// <summary>
    /// False while a finished spin is being evaluated and its coins are counted. OnPauseClick,
    /// OnBackKeyClick and the Escape handling in Update do nothing while it is false.
    /// </summary>
    public static Boolean canPause = true;

    /// <summary>
    /// Set when a spin is paid with a free spin. decreaseFreeSpins clears it when the count reaches
    /// zero.
    /// </summary>
    private Boolean isFreeSpinning = false;

    /// <summary>
    /// One flag per hold button. Entering IDLE replaces the array with a new all-false one, and the
    /// IDLE code reads the old flags before it does so.
    /// </summary>
    public static bool[] holdStates = new bool[3]; 

    /// <summary>
    /// Pairs each press with its release, so only one of plus or minus repeats at a time. It is set
    /// before the spinning check, so a press during a spin still has to be released.
    /// </summary>
    private Boolean plusMinusPressed = false;

    /// <summary>
    /// Time of the last key or touch. Update compares it with the current time to lower the frame
    /// rate when the player is idle.
    /// </summary>
    private float lastInputTime;

    private int previousStateLock = 0;

    /// <summary>
    /// While either dialog flag is true, Update returns before it checks the Escape key.
    /// </summary>
    public Boolean exitGameDialogVisible = false;

    private Boolean lostGameDialogVisible = false;


    /// <summary>
    /// Runs before Start, so the static reference, the random generator, DOTween and the cached
    /// components are all ready before any handler or coroutine uses them.
    /// </summary>
    private void Awake() {
        Game = this;
        random = new System.Random();
        // Initialises DOTween before any tween runs. The first argument turns on recycling of
        // tweens by default.
        DOTween.Init(true);
        // Taken from chestWindow, which replaces any value assigned in the inspector.
        chestsController = chestWindow.GetComponent<ChestsController>();
        cardScript = card.GetComponent<Card>();
    
        animationCoins = GetComponent<AnimationCoins>();
        spinButtonAnim = spinButton.GetComponent<AnimationScriptButton>();
        lineButtonAnim = lineButton.GetComponent<AnimationScriptButton>();
        plusButtonAnim = plusButton.GetComponent<AnimationScriptButton>();
        minusButtonAnim = minusButton.GetComponent<AnimationScriptButton>();

        redButtonAnim = redButton.GetComponent<AnimationScriptButton>();
        blackButtonAnim = blackButton.GetComponent<AnimationScriptButton>();
        takeWinButtonAnim= takeWinButton.GetComponent<AnimationScriptButton>();
        audioSource = GetComponent<AudioSource>();

        
        // These windows start hidden. The tutorial, OnPaytableClick and OnPauseClick each turn one
        // back on.
        tutorialDialog.SetActive(false);
        paytablePaylinesWindow.SetActive(false);
        menuWindow.SetActive(false);

    }

    // Use this for initialization
    void Start() {
        
        // The dialog parts are only needed for the tutorial. TutorialClick looks them up itself if
        // this branch was skipped.
        if (PlayerController.Data.showTutorial) {
            tutorialDialogAnimator = tutorialDialog.GetComponent<AnimationSubscreen>();
            tutorialDialogButton = tutorialDialog.transform.GetChild(0).GetChild(1).gameObject;
        }

        if (PlayerController.Data.music) {
            startMusic();
        }

        // Sounds are not stored in this class; their off state is passed on to PlayerController.
        if (!PlayerController.Data.sounds) {
            PlayerController.Player.disableSounds();

        }

        StartCoroutine(doOnStart());
        // Limits the time Unity spends per frame on asynchronous texture and mesh uploads to 2 ms.
        QualitySettings.asyncUploadTimeSlice = 2;
    }



    /// <summary>
    /// Plays the intro, waits 0.5 s, wakes the reels' rigid bodies, enters IDLE, and then starts
    /// the tutorial on first run.
    /// </summary>
    private IEnumerator doOnStart() {
        
        if (!intro.gameObject.activeInHierarchy) {
            intro.gameObject.SetActive(true);
        }

        intro.Play();

        yield return new WaitForSeconds(0.5f);

        gameBarsController.wakeUpRigidBodies();
        // If the state is already SPINNING_FINISHED_TAKEWIN it is kept, so the pending win can
        // still be collected.
        if (currentState != GameState.SPINNING_FINISHED_TAKEWIN) {
            changeGameState(GameState.IDLE);
        }

        if (PlayerController.Data.showTutorial) {
            // On first run the player data is reset first, and then tutorial step 0 is shown.
            PlayerController.Player.resetPlayerData(false);
            TutorialClick();
        }

        TextController.Texts.reloadCoinsValues();
    }

    /// <summary>
    /// Advances the tutorial after 0.25 s. A second call made during the wait is dropped because of
    /// tutorialLock.
    /// </summary>
    private IEnumerator delayedTutorialClick() {
        if (tutorialLock) {
            yield break;
        }

        tutorialLock = true;

        yield return new WaitForSeconds(0.25f);


        TutorialClick();

    }


    /// <summary>
    /// Runs the step for tutorialState and then adds one to it. Steps 4 and 11, and any step above
    /// 11, have no case and only move the counter. Once the counter passes 11, the cleanup restores
    /// sorting, saves showTutorial as false and starts the normal button blinking. Each highlighted
    /// button gets a Canvas with override sorting and a GraphicRaycaster in the "Tutorial" layer,
    /// and a later step destroys them again.
    /// </summary>
    public void TutorialClick() {
        TUTORIAL_ON = true;

        // These fields are set in Start only when showTutorial was true at launch, so they are
        // looked up here if they are still missing.
        if (tutorialDialogAnimator == null) {
            tutorialDialogAnimator = tutorialDialog.GetComponent<AnimationSubscreen>();
        }

        if (tutorialDialogButton == null) {
            tutorialDialogButton = tutorialDialog.transform.GetChild(0).GetChild(1).gameObject;
        }

        

        // Steps are triggered elsewhere: 2 and 3 from OnLineClicked, 4 and 5 from the plus and
        // minus handlers, 7 from OnClickSpin, 8 and 10 from addWinCoins, 11 from OnTakeWinClick
        // and 12 from OnPaytableClick.
        switch (tutorialState) {

            // Shows the overlay and dialog with its continue button and stops the idle blinking.
            // The texts move to the "Tutorial" layer with the controls that will be highlighted.
            case 0:
                tutorialOverlay.SetActive(true);
                tutorialDialog.SetActive(true);

                tutorialDialogButton.SetActive(true);

                lineButtonAnim.stopAnimation();
                plusButtonAnim.stopAnimation();
                minusButtonAnim.stopAnimation();
                spinButtonAnim.stopAnimation();

                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_2");

                commonTextHolder.overrideSorting = true;
                commonTextHolder.sortingLayerName = "Tutorial";

                break;

            // Fixes the game at 5 lines and a bet of 1. lines is written again after
            // selectActivePaylines, so it stays 5 whatever that call does.
            case 1:
                tutorialDialogButton.SetActive(false);

                PlayerController.Data.lines = 5;
                gameBarsController.selectActivePaylines();
                PlayerController.Data.lines = 5;
                PlayerController.Data.currentBet = 1;
                TextController.Texts.reloadCoinsValues();

                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_3") + LanguageManager.Instance.GetTextValue("TUT_4") + LanguageManager.Instance.GetTextValue("TUT_5");

                //bring payline numbers to front
                bubonRam.GetComponent<Canvas>().overrideSorting = true;
                // Moves bubonRam, the paylines and both columns of payline numbers into the
                // "Tutorial" layer. The numbers use order 1 so they draw above bubonRam at order
                // 0.
                bubonRam.GetComponent<Canvas>().sortingOrder = 0;
                bubonRam.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                gameBarsController.bringPaylinesToFront();
                paylineNumbersLeft.GetComponent<Canvas>().overrideSorting = true;
                paylineNumbersLeft.GetComponent<Canvas>().sortingOrder = 1;
                paylineNumbersRight.GetComponent<Canvas>().overrideSorting = true;
                paylineNumbersRight.GetComponent<Canvas>().sortingOrder = 1;
                paylineNumbersLeft.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                paylineNumbersRight.GetComponent<Canvas>().sortingLayerName = "Tutorial";



                // A nested Canvas only takes clicks through its own GraphicRaycaster, so both
                // components are added to keep the line button clickable. Step 3 destroys them.
                lineButton.AddComponent<Canvas>().overrideSorting = true;
                lineButton.AddComponent<GraphicRaycaster>();
                lineButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";
                lineButtonAnim.startAnimation();

                break;

            // Hides the dialog while the player taps the line button. OnLineClicked calls the next
            // step once there are 9 lines.
            case 2:

                tutorialDialogAnimator.HideDialogTutorial();
                break;

            // Undoes the line button highlight and turns to the bet controls.
            case 3:
                gameBarsController.bringPaylinesBack();
                lineButtonAnim.stopAnimation();

                Destroy(lineButton.GetComponent<GraphicRaycaster>());
                Destroy(lineButton.GetComponent<Canvas>());

                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_6") + LanguageManager.Instance.GetTextValue("TUT_7");
                tutorialDialogAnimator.ShowDialog();

                plusButtonAnim.startAnimation();
                minusButtonAnim.startAnimation();

                plusButton.AddComponent<GraphicRaycaster>();
                // GetComponentInParent checks the button itself first and then its parents, so the
                // Canvas changed here may be a parent Canvas. Step 5 destroys whatever it finds.
                plusButton.GetComponentInParent<Canvas>().overrideSorting = true;
                plusButton.GetComponentInParent<Canvas>().sortingLayerName = "Tutorial";

                minusButton.AddComponent<GraphicRaycaster>();
                minusButton.GetComponentInParent<Canvas>().overrideSorting = true;
                minusButton.GetComponentInParent<Canvas>().sortingLayerName = "Tutorial";
                
                break;

            // Reached from OnPlusReleased once the bet is 5. Removes the plus and minus highlights
            // and shows the continue button again.
            case 5:

                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogButton.SetActive(true);
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_8");
                plusButtonAnim.stopAnimation();
                minusButtonAnim.stopAnimation();

                Destroy(plusButton.GetComponentInParent<GraphicRaycaster>());
                Destroy(plusButton.GetComponentInParent<Canvas>());

                Destroy(minusButton.GetComponentInParent<GraphicRaycaster>());
                Destroy(minusButton.GetComponentInParent<Canvas>());
                break;

            // Only a GraphicRaycaster is added. The Canvas that is changed is the one already on
            // the spin button, and step 8 destroys both.
            case 6:

                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_9");
                tutorialDialogButton.SetActive(false);
                spinButtonAnim.startAnimation();

                spinButton.AddComponent<GraphicRaycaster>();
                spinButton.GetComponent<Canvas>().overrideSorting = true;
                spinButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";

                gameBarsController.bringPaylinesToFront();
                break;

            // Hides the dialog while the tutorial spin plays. addWinCoins calls step 8 after a
            // win.
            case 7:
                tutorialDialogAnimator.HideDialogTutorial();

                break;

            // Stops the take-win, red and black blinking that the spin started, and sends bubonRam
            // back to "Default" at order -3.
            case 8:
                takeWinButtonAnim.stopAnimation();
                redButtonAnim.stopAnimation();
                blackButtonAnim.stopAnimation();
              
                tutorialDialogButton.SetActive(true);
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_10");
                tutorialDialogAnimator.ShowDialog();


                bubonRam.GetComponent<Canvas>().overrideSorting = true;
                bubonRam.GetComponent<Canvas>().sortingLayerName = "Default";
                bubonRam.GetComponent<Canvas>().sortingOrder = -3;

                gameBarsController.bringPaylinesBack();

                spinButtonAnim.stopAnimation();
                Destroy(spinButton.GetComponent<GraphicRaycaster>());
                Destroy(spinButton.GetComponent<Canvas>());
                break;

            // Moves the card into the "Tutorial" layer while red and black are highlighted.
            case 9:

                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_11") + LanguageManager.Instance.GetTextValue("TUT_12");
                tutorialDialogButton.SetActive(false);

                card.GetComponent<Canvas>().sortingLayerName = "Tutorial";

                redButtonAnim.startAnimation();
                blackButtonAnim.startAnimation();

                redButton.AddComponent<GraphicRaycaster>();
                redButton.GetComponent<Canvas>().overrideSorting = true;
                redButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";

                blackButton.AddComponent<GraphicRaycaster>();
                blackButton.GetComponent<Canvas>().overrideSorting = true;
                blackButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";


                break;

            // Reached after the double in addWinCoins. Moves the highlight from red and black to
            // take-win, and brings the coin animation forward so it shows.
            case 10:


                redButtonAnim.stopAnimation();
                blackButtonAnim.stopAnimation();

                tutorialDialogAnimator.HideDialogRightAndShow();
                tutorialDialogText.text = LanguageManager.Instance.GetTextValue("TUT_13");

                animationCoins.bringToTutorial();

                takeWinButtonAnim.startAnimation();

                takeWinButton.AddComponent<GraphicRaycaster>();
                takeWinButton.GetComponent<Canvas>().overrideSorting = true;
                takeWinButton.GetComponent<Canvas>().sortingLayerName = "Tutorial";

                card.GetComponent<Canvas>().sortingLayerName = "Default";

                Destroy(redButton.GetComponent<GraphicRaycaster>());
                Destroy(redButton.GetComponent<Canvas>());

                Destroy(blackButton.GetComponent<GraphicRaycaster>());
                Destroy(blackButton.GetComponent<Canvas>());


                break;


           
        }

        Log.l("test click" + tutorialState);

        tutorialState++;

        // The first call that pushes the counter past 11 is step 11, from OnTakeWinClick. The
        // later call from OnPaytableClick at 12 runs this block again.
        if (tutorialState > 11) {
            commonTextHolder.sortingLayerName = "Default";
            commonTextHolder.overrideSorting = false;

            tutorialDialogAnimator.HideDialog();

            Destroy(takeWinButton.GetComponent<GraphicRaycaster>());
            Destroy(takeWinButton.GetComponent<Canvas>());

            animationCoins.sendBack();

          


     
            Destroy(redButton.GetComponent<GraphicRaycaster>());
            Destroy(redButton.GetComponent<Canvas>());

            Destroy(blackButton.GetComponent<GraphicRaycaster>());
            Destroy(blackButton.GetComponent<Canvas>());


            TUTORIAL_ON = false;
            // Saved so the tutorial does not start again on the next launch.
            PlayerController.Data.showTutorial = false;
            PlayerController.Save();
            tutorialOverlay.SetActive(false);

            tutorialDialog.SetActive(false);

            // TUTORIAL_ON is already false at this point, so the idle controls start blinking.
            setButtonsForNewSpin();

        }

        // Cleared only here, so a delayed call that runs this method always releases the lock.
        tutorialLock = false;

    }

    

    /// <summary>
    /// Static entry point for every state change. previousState is updated first, so each case can
    /// see which state was left. A call nested inside a case overwrites both fields, and the code
    /// after it sees the nested values.
    /// </summary>
    public static void changeGameState(GameState newState) {
        previousState = currentState;
        currentState = newState;
        Log.l("NewGamestate: " + currentState + " && PreviousState: " + previousState);

        switch (newState) {

            case GameState.IDLE:
                PlayerController.Save();
                // After a spin with no win, the holds become available. If any hold was used on
                // that spin, they stay off, so holds cannot be used on two spins in a row.
                if (previousState == GameState.SPINNING_FINISHED) { //just finished bet - hold is avaialble

                    if (PlayerController.Data.numberOfFreeSpins == 0) {
                        if (holdStates[0] || holdStates[1] || holdStates[2]) {
                            Game.canHold = false;
                        } else {
                            // StopCoroutine with a name only matches coroutines started by name,
                            // so the blink loop is restarted this way. Only one copy runs at a
                            // time.
                            Game.StopCoroutine("lightUpHoldButtons");
                            Game.StartCoroutine("lightUpHoldButtons");
                            Game.canHold = true;
                        }
                    }
                } else if (previousState == GameState.SPINNING_FINISHED_TAKEWIN || previousState == GameState.SPINNING_FINISHED_TIPCARD || previousState == GameState.SPINNING_FINISHED_CHESTS) {

                    //just finished win - hold should go away
                    Game.takeWinLock = false;
                   
                    // After a win has been collected, the holds, item animations and payline
                    // highlights are cleared, and pausing is allowed again.
                    Game.canHold = false;
                    Game.gameBarsController.stopAllItemAnimations();
                    Game.gameBarsController.deselectAllPaylines();
                    canPause = true;
                }
                // Every hold starts off for the next spin. This includes a return from the
                // paytable or menu, because onHideSubmenu enters this case again.
                holdStates = new bool[3];
                Game.hold0button.GetComponent<AnimationScriptButton>().setOffState();
                Game.hold1button.GetComponent<AnimationScriptButton>().setOffState();
                Game.hold2button.GetComponent<AnimationScriptButton>().setOffState();


                // While free spins remain, the next spin starts by itself through
                // delayedSpinStart. The daily bonus and the button setup are skipped.
                if (PlayerController.Data.numberOfFreeSpins > 0) {
                    Game.stopTakeWinRedBlackAnimation();
                    Game.StartCoroutine(Game.delayedSpinStart());
                   
                    break;
                }


                // Shows the daily bonus once, when daysInRow is from 1 to 15. The flag is cleared
                // first. Entering SPINNING_FINISHED_CHESTS sets previousState to IDLE for the rest
                // of this case.
                if (PlayerController.Data.daysInRow <= 15 && PlayerController.Data.daysInRow > 0 && PlayerController.Player.canShowDailyBonus) {
                    PlayerController.Player.canShowDailyBonus = false;
                    Log.l("Daily offer");
                    GameController.changeGameState(GameState.SPINNING_FINISHED_CHESTS);
                    Game.dailyRewardsViewController.showDailyRewardWindow();
                }
                Game.setButtonsForNewSpin();

                // Values are not recalculated when returning from take-win or chests.
                if (previousState != GameState.SPINNING_FINISHED_TAKEWIN && previousState != GameState.SPINNING_FINISHED_CHESTS ) {
                    Log.l("Recalculate Values : Change state");
                    PlayerController.Player.recalculateValues();
                    TextController.Texts.reloadCoinsValues();
                }

                // With no coins, SpinClickHandle cannot pay totalBet unless it is zero, so it
                // shows the lost-game dialog or lowers the bet.
                if (PlayerController.Data.coins == 0) {
                    Game.SpinClickHandle();
                }
               

                break;

            case GameState.SPINNING:
                Game.turnOffButtonsWhilePlaying();
                break;

            // Evaluates the reels and then moves on to a coin count, the chests, take-win or IDLE.
            case GameState.SPINNING_FINISHED:

                Game.handleSpinFinished();


                break;
            // During free spins, the win stays in currentWin, the holds are cleared and the next
            // spin starts at once. Otherwise take-win, red and black start blinking.
            case GameState.SPINNING_FINISHED_TAKEWIN:
                Game.turnOffButtonsWhilePlaying();
               
                if (PlayerController.Data.numberOfFreeSpins > 0) {
                    Game.canHold = false;
                    holdStates = new bool[3];
                    Game.hold0button.GetComponent<AnimationScriptButton>().setOffState();
                    Game.hold1button.GetComponent<AnimationScriptButton>().setOffState();
                    Game.hold2button.GetComponent<AnimationScriptButton>().setOffState();
                 
                    Game.SpinClickHandle();
                } else {
               
                    Game.turnOnButtonsAfterSpin();

                }
                break;

            case GameState.SPINNING_FINISHED_TIPCARD:
         
                break;

            case GameState.SPINNING_FINISHED_CHESTS:
     
                break;

        }
    }

    /// <summary>
    /// Gap before an automatic free spin: 0.5 s after take-win or chests, and 1.65 s otherwise.
    /// </summary>
    private IEnumerator delayedSpinStart()
    {
        if (previousState == GameState.SPINNING_FINISHED_CHESTS || previousState == GameState.SPINNING_FINISHED_TAKEWIN)
        {
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return new WaitForSeconds(1.65f);
        }

        SpinClickHandle();
    }

    /// <summary>
    /// Each pass lights the unheld buttons one by one 0.1 s apart, keeps them lit for 0.6 s, turns
    /// them off in the same order, then waits 1 s, so one pass takes 2.1 s. Held buttons are
    /// skipped so their pressed look stays.
    /// </summary>
    private IEnumerator lightUpHoldButtons() {
        holdAnimControl = true;
        Log.l("lightUpHoldButtons");

        hold0button.GetComponent<AnimationScriptButton>().setNewOffState();
        hold1button.GetComponent<AnimationScriptButton>().setNewOffState();
        hold2button.GetComponent<AnimationScriptButton>().setNewOffState();

        while (holdAnimControl) {

            yield return new WaitForSeconds(0.1f);
            if (!holdStates[0]) {
                hold0button.GetComponent<AnimationScriptButton>().setNewOnState();
            }

            yield return new WaitForSeconds(0.1f);
            if (!holdStates[1]) {
                hold1button.GetComponent<AnimationScriptButton>().setNewOnState();
            }

            yield return new WaitForSeconds(0.1f);
            if (!holdStates[2]) {
                hold2button.GetComponent<AnimationScriptButton>().setNewOnState();
            }


            yield return new WaitForSeconds(0.6f);
            if (!holdStates[0]) {
                hold0button.GetComponent<AnimationScriptButton>().setNewOffState();
            }

            yield return new WaitForSeconds(0.1f);
            if (!holdStates[1]) {
                hold1button.GetComponent<AnimationScriptButton>().setNewOffState();
            }

            yield return new WaitForSeconds(0.1f);
            if (!holdStates[2]) {
                hold2button.GetComponent<AnimationScriptButton>().setNewOffState();
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The line win is the bet times the multiplier. For example, a bet of 3 with a multiplier of
    /// 12 gives 36. A multiplier of 0 counts as no win.
    /// </summary>
    private int getCurrentWin() {
        Log.l("getCurrentWin: " + PlayerController.Data.currentBet + " MULTIPLIER: " + CURRENT_WIN_MULTIPLIER + " Current win: " + PlayerController.Data.currentBet * CURRENT_WIN_MULTIPLIER);
        return (PlayerController.Data.currentBet) * CURRENT_WIN_MULTIPLIER;
    }

    /// <summary>
    /// The pattern, scatter and chest checks run before the win and BONUS_GAME are read. The frame
    /// rate is set to 30, so the coin counts that follow take at most 30 steps.
    /// </summary>
    private void handleSpinFinished() {
        canPause = false;
        Log.l("handleSpinFinished freeSpinning" + isFreeSpinning.ToString());
        gameBarsController.checkAllPatterns();
        gameBarsController.checkForScatter();
        gameBarsController.checkForChests();

        Application.targetFrameRate = 30;

        // A win goes through addWinCoins. Without a win, the branches are tried in this order: the
        // next free spin, the chests, an earlier win kept during free spins, an earlier win, and
        // finally IDLE.
        if (getCurrentWin() > 0) {
            StartCoroutine("addWinCoins", false);
        } else {
            canPause = true;
            if (PlayerController.Data.numberOfFreeSpins > 0 && isFreeSpinning) {
                SpinClickHandle();
            } else if (gameBarsController.BONUS_GAME) {
                GameController.changeGameState(GameState.SPINNING_FINISHED_CHESTS);
                chestsController.showChestsWindow();
            } else if (isFreeSpinning && PlayerController.Data.currentWin > 0) {
                GameController.changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
            } else if (PlayerController.Data.currentWin > 0) {
                changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);
                PlayerController.Save();
            } else {
                changeGameState(GameState.IDLE);
                PlayerController.Save();
            }
        }
    }

    /// <summary>
    /// The coroutine first yields before it reads numOfCardsInRow, so it sees the value raised on
    /// the next line.
    /// </summary>
    public void doubleWin() {
        StartCoroutine(addWinCoins(true));
        numOfCardsInRow++;

    }

    /// <summary>
    /// Counts currentWin down to 0 without adding it to the balance.
    /// </summary>
    public void removeWinCoins() {
        StartCoroutine(transferWinToBalance(true));
    }

    /// <summary>
    /// Counts currentWin up by a new win, or doubles it when doubleWin is true. It then ends in
    /// chests, the next free spin, or take-win. The paytable window must be closed before it
    /// starts.
    /// </summary>
    private IEnumerator addWinCoins(bool doubleWin) {

        while (Game.paytablePaylinesWindow.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }

        paytableButton.GetComponent<Button>().interactable = false;

        winText.setOnState();

        yield return new WaitForSeconds(0.2f);

      

        // For a new win the tier comes from the largest single multiplier: 30 gives the great win
        // logo and sets numOfCardsInRow to 2. When doubling, the tier comes from the count of
        // doubles instead.
        if (!doubleWin) {

            if (CURRENT_WIN_MAX_SINGLE_MUL >= 100) {
                numOfCardsInRow = 3;
                jackpotLogo.SetActive(true);
                jackpotLogo.GetComponent<AnimationWin>().showWinGraphics();
            } else if (CURRENT_WIN_MAX_SINGLE_MUL >= 25) {
                numOfCardsInRow = 2;
                greatWinLogo.SetActive(true);
                greatWinLogo.GetComponent<AnimationWin>().showWinGraphics();
            } else {
                numOfCardsInRow = 1;
                winLogo.SetActive(true);
                winLogo.GetComponent<AnimationWin>().showWinGraphics();
            }

         
        } else {
            if (numOfCardsInRow >= 3) {
                jackpotLogo.SetActive(true);
                jackpotLogo.GetComponent<AnimationWin>().showWinGraphics();
            } else if (numOfCardsInRow == 2) {
                greatWinLogo.SetActive(true);
                greatWinLogo.GetComponent<AnimationWin>().showWinGraphics();
            } else {
                winLogo.SetActive(true);
                winLogo.GetComponent<AnimationWin>().showWinGraphics();
            }
        
        }

      

        // The value is saved before the count so the exact total can be set afterwards, whatever
        // the rounding inside the loop.
        float tempCoins = 0;
        float delta = 0;

        tempCoins = PlayerController.Data.currentWin;

        if (doubleWin) {
            // The step is the amount divided by the frame rate, truncated to whole coins. At 30
            // fps a win of 45 gives 1.5, so 1 per step over 30 steps, and the final assignment
            // sets the true total.
            delta = (float)PlayerController.Data.currentWin / Application.targetFrameRate;
        } else {
            delta = (float)getCurrentWin() / Application.targetFrameRate;
        }

        // Each step moves at least one coin. Small amounts get fewer steps: a win of 7 takes 7
        // steps of 1.
        if (delta < 1) {
            delta = 1;
        }

        // adjust duration for smaller wins
        int frames = getCurrentWin() < Application.targetFrameRate ? getCurrentWin() : Application.targetFrameRate;

        if (doubleWin) {
            frames = PlayerController.Data.currentWin < Application.targetFrameRate ? PlayerController.Data.currentWin : Application.targetFrameRate;
        }

        for (int i = 0; i < frames; i++) {
            PlayerController.Data.currentWin += (int)delta;
           
            TextController.Texts.reloadCoinsValues();
            yield return new WaitForEndOfFrame();
        }

        // Exact totals: doubling sets twice the saved value, and any other win adds getCurrentWin
        // to it.
        if (doubleWin) {
            PlayerController.Data.currentWin = (int)tempCoins * 2;
        } else if (PlayerController.Data.numberOfFreeSpins > 0) {
            // During free spins the win is added to the snapshot too, as the loop only animated it.
            PlayerController.Data.currentWin = (int)tempCoins + getCurrentWin();
        } else {
            PlayerController.Data.currentWin = (int)tempCoins + getCurrentWin();
        }
     
        TextController.Texts.reloadCoinsValues();
        winText.setOffState();

        yield return new WaitForSeconds(0.2f);

        // A bonus game outside free spins opens the chests. During free spins, a new win starts
        // the next spin. Otherwise the state becomes take-win, and tutorial steps 8 and 10 move
        // forward after 0.25 s.
        if (gameBarsController.BONUS_GAME && PlayerController.Data.numberOfFreeSpins == 0) {
            yield return new WaitForSeconds(0.2f);
            GameController.changeGameState(GameState.SPINNING_FINISHED_CHESTS);
            chestsController.showChestsWindow();

           
        } else if (PlayerController.Data.numberOfFreeSpins > 0 && !doubleWin && isFreeSpinning) {

            SpinClickHandle();
            
        } else {
          

            if (TUTORIAL_ON) {
                if (tutorialState == 8 || tutorialState == 10) {
                    StartCoroutine(delayedTutorialClick());
                }
            }

            GameController.changeGameState(GameState.SPINNING_FINISHED_TAKEWIN);


        }

        PlayerController.Save();
    }

    /// <summary>
    /// Counts the amount into currentWin and then moves it to the balance by itself.
    /// </summary>
    public void rewardAddCoins(int amount) {
        StartCoroutine(addCoins(amount, true));
    }

    /// <summary>
    /// Counts the amount into currentWin and leaves it there to be collected.
    /// </summary>
    public void chestsAddCoins(int amount) {
        StartCoroutine(addCoins(amount, false));
    }

    /// <summary>
    /// Same count as addWinCoins. At 60 fps an amount of 500 gives a step of 8 over 60 steps, which
    /// is 480, and then currentWin is set exactly. When takeWin is true, the lock is set and the
    /// transfer starts after 0.4 s.
    /// </summary>
    private IEnumerator addCoins(int amount, bool takeWin) {

        winText.setOnState();
        winLogo.SetActive(true);
        winLogo.GetComponent<AnimationWin>().showWinGraphics();


        int tempCoins = 0;
        float delta = 0;
        tempCoins = PlayerController.Data.currentWin;

        delta = (float)amount / Application.targetFrameRate;

        if (delta < 1) {
            delta = 1;
        }

        // adjust duration for smaller wins
        int frames = amount < Application.targetFrameRate ? amount : Application.targetFrameRate;

        for (int i = 0; i < frames; i++) {
            PlayerController.Data.currentWin += (int)delta;

            TextController.Texts.reloadCoinsValues();
            yield return new WaitForEndOfFrame();
        }

        PlayerController.Data.currentWin = amount + tempCoins;

        TextController.Texts.reloadCoinsValues();
        winText.setOffState();
        if (takeWin) {
            takeWinLock = true;
            yield return new WaitForSeconds(0.4f);
            StartCoroutine(transferWinToBalance(false));
        }
    }

    

    /// <summary>
    /// Tutorial step 11 is handled first and turns the paytable and pause buttons back on. After
    /// that, the click does nothing while the card is showing, while the lock is set, or outside
    /// take-win.
    /// </summary>
    public void OnTakeWinClick() {

        if (TUTORIAL_ON && tutorialState == 11) {
            TutorialClick();
            Game.paytableButton.GetComponent<AnimationScriptButton>().setOffState();
            Game.paytableButton.GetComponent<Button>().interactable = true;
            Game.pauseButton.GetComponent<Button>().interactable = true;
        }

        if (cardScript.cardVisible) {
            return;
        }

        if (takeWinLock) {
            return;
        }

        if (currentState == GameState.SPINNING_FINISHED_TAKEWIN) {
            takeWinLock = true;
          


          

            StartCoroutine(transferWinToBalance(false));
        }
    }

    /// <summary>
    /// Moves currentWin to coins in steps of currentWin divided by the frame rate. For example, 90
    /// at 30 fps gives 3 per step over 30 steps. The exact totals are then set, the data is saved
    /// and the state becomes IDLE.
    /// </summary>
    private IEnumerator transferWinToBalance(bool removeOnly) {

        if (!removeOnly) {
            animationCoins.AdjustWaypoints(winText.transform, coinsText.transform);
            animationCoins.animateAllCoins();
            // numberOfWins only grows when PlayerController.SessionCounter is even.
            if (PlayerController.SessionCounter%2==0) {
                numberOfWins++;
            }
            
        }

      

        coinsText.setOnState();

        yield return new WaitForSeconds(0.2f);



        float tempCoins = 0;
        float deltaC = 0;

        float currentWinTemp = 0;

        deltaC = (float)PlayerController.Data.currentWin / Application.targetFrameRate;

        if (deltaC < 1) {
            deltaC = 1;
        }

        currentWinTemp = PlayerController.Data.currentWin;

        tempCoins = PlayerController.Data.coins;

        // adjust duration for smaller wins
        int frames = PlayerController.Data.currentWin < Application.targetFrameRate ? PlayerController.Data.currentWin : Application.targetFrameRate;

        for (int i = 0; i < frames; i++) {
            PlayerController.Data.currentWin -= (int)deltaC;
            if (!removeOnly) {
                PlayerController.Data.coins += (int)deltaC;
            }

            TextController.Texts.reloadCoinsValues();


            yield return new WaitForEndOfFrame();
        }

        canPause = true;

        if (!removeOnly) {
            // Uses the balance and win saved before the loop, so the steps lost to truncation do
            // not change the result.
            PlayerController.Data.coins = (int)tempCoins + (int)currentWinTemp;
        }

        PlayerController.Data.currentWin = 0;

        TextController.Texts.reloadCoinsValues();
        coinsText.setOffState();

        PlayerController.Save();


        changeGameState(GameState.IDLE);
    }



    /// <summary>
    /// Uses a fixed 60 steps, matching the 60 fps that SpinClickHandle sets just before. A bet of
    /// 150 takes 60 steps of 2, which is 120, and the balance is then set to the saved value minus
    /// 150. The value is saved after the 0.2 s wait.
    /// </summary>
    private IEnumerator decreaseCoinsBalance(int value) {

        coinsText.setOnState();
        yield return new WaitForSeconds(0.2f);

        float tempCoins = 0;
        float deltaC = 0;

        deltaC = value / 60f;

        if (deltaC < 1) {
            deltaC = 1;
        }


        tempCoins = PlayerController.Data.coins;

        int frames = value < 60 ? value : 60;

        for (int i = 0; i < frames; i++) {
            PlayerController.Data.coins -= (int)deltaC;

            TextController.Texts.reloadCoinsValues();
            yield return new WaitForEndOfFrame();
        }

        PlayerController.Data.coins = (int)tempCoins - value;

        TextController.Texts.reloadCoinsValues();
        coinsText.setOffState();
    }

    void initBlink() {
        lineButtonAnim.startAnimation();
        plusButtonAnim.startAnimation();
        minusButtonAnim.startAnimation();
    }

    void turnOffButtonsWhilePlaying() {
        spinButtonAnim.stopAnimation();
        lineButtonAnim.stopAnimation();
        plusButtonAnim.stopAnimation();
        minusButtonAnim.stopAnimation();
    }

    /// <summary>
    /// During the tutorial these buttons are started by its own steps instead.
    /// </summary>
    void turnOnButtonsAfterSpin() {
        if (TUTORIAL_ON) {
            return;
        }

        takeWinButtonAnim.startAnimation();
        redButtonAnim.startAnimation();
        blackButtonAnim.startAnimation();
    }

    /// <summary>
    /// The idle controls blink only outside free spins and the tutorial. After a state that was
    /// IDLE, initBlink starts line, plus and minus in any case.
    /// </summary>
    void setButtonsForNewSpin() {
        if (PlayerController.Data.numberOfFreeSpins == 0 && !TUTORIAL_ON) {
            lineButtonAnim.startAnimation();
            plusButtonAnim.startAnimation();
            minusButtonAnim.startAnimation();
            spinButton.GetComponent<AnimationScriptButton>().startAnimation();
        }

        stopTakeWinRedBlackAnimation();

        if (previousState == GameState.IDLE) {
            initBlink();
        }

        CURRENT_WIN_MULTIPLIER = 0;
    }

    private void stopTakeWinRedBlackAnimation() {
    
        takeWinButtonAnim.stopAnimation();
        redButtonAnim.stopAnimation();
        blackButtonAnim.stopAnimation();
    }

    /// <summary>
    /// 0 clears the free spin count and hides it. A positive value is added to the count, which
    /// then blinks.
    /// </summary>
    public void setNumberOfFreeSpins(int i) {
        if (i == 0) {
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
            PlayerController.Data.numberOfFreeSpins = 0;
            TextController.Texts.setFreeSpinsTextValue(PlayerController.Data.numberOfFreeSpins);
        } else {
            PlayerController.Data.numberOfFreeSpins += i;
            TextController.Texts.setFreeSpinsTextValue(PlayerController.Data.numberOfFreeSpins);
            StartCoroutine("blinkFreeSpins", false);
        }
    }

    /// <summary>
    /// Runs for each free spin before the reels start. When the count reaches 0, isFreeSpinning is
    /// cleared, so the result of the last free spin follows the normal path.
    /// </summary>
    public void decreaseFreeSpins() {
        if (PlayerController.Data.numberOfFreeSpins > 0) {
            PlayerController.Data.numberOfFreeSpins--;
            if (PlayerController.Data.numberOfFreeSpins == 0) {
                freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
                isFreeSpinning = false;
            } else {
               

                //do blink
                StartCoroutine("blinkFreeSpins", true);
            }

            TextController.Texts.setFreeSpinsTextValue(PlayerController.Data.numberOfFreeSpins);
        }
    }

    /// <summary>
    /// A decrease flashes the counter twice over 1.6 s. An addition blinks it twice at 0.5 s
    /// intervals. Both end with the counter on.
    /// </summary>
    private IEnumerator blinkFreeSpins(bool decrease) {
        if (decrease) {
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
            yield return new WaitForSeconds(0.4f);
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
            yield return new WaitForSeconds(0.4f);
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();

            yield return new WaitForSeconds(0.4f);
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
            yield return new WaitForSeconds(0.4f);
        } else {
            for (int i = 0; i < 2; i++) {
                freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
                yield return new WaitForSeconds(0.5f);
                freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOffState();
                yield return new WaitForSeconds(0.5f);
            }
            freeSpinsTextHolder.GetComponent<AnimationScriptItem>().setOnState();
        }
        yield return new WaitForEndOfFrame();
    }

    

    /// <summary>
    /// Free spins start by themselves, so the spin button does nothing while any remain.
    /// </summary>
    public void OnClickSpin() {
        //handle pressing spin button
        if (isSpinning() || (PlayerController.Data.numberOfFreeSpins > 0)) {
            return;
        }

        if (TUTORIAL_ON && tutorialState == 7) {
            TutorialClick();
        }

        SpinClickHandle();
    }

    /// <summary>
    /// If the spin can be paid, or a free spin is available, the per-spin values are reset, the
    /// spin is paid and the reels start. Otherwise it shows the lost-game dialog when nothing is
    /// left, or lowers the bet. The hold blink ends when its current pass finishes.
    /// </summary>
    private void SpinClickHandle() {
        canPause = true;

        Application.targetFrameRate = 60;

        if (PlayerController.Data.totalBet <= PlayerController.Data.coins || PlayerController.Data.numberOfFreeSpins > 0) {

            holdAnimControl = false;
            CURRENT_WIN_MULTIPLIER = 0;
            CURRENT_WIN_MAX_SINGLE_MUL = 0;
            numOfCardsInRow = 0;

            if (PlayerController.Data.numberOfFreeSpins == 0) {
                StartCoroutine(decreaseCoinsBalance(PlayerController.Data.totalBet));
            } else {

                isFreeSpinning = true;
                decreaseFreeSpins();
            }



            spinButton.GetComponent<AnimationScriptButton>().stopAnimation();
           
            gameBarsController.startSpinning();
        } else { 
            // Shows the lost-game dialog only at the lowest stake (1 line, bet 1), with no coins,
            // no pending win, and not straight after the chests.
            if (PlayerController.Data.currentWin == 0 && PlayerController.Data.lines == 1 && PlayerController.Data.currentBet == 1 && PlayerController.Data.coins == 0 && previousState != GameState.SPINNING_FINISHED_CHESTS) {
                lostGameWindow.SetActive(true);
                lostGameDialogVisible = true;
            } else {
               
                 adjustBetToCurrentBalance();

                TextController.Texts.reloadCoinsValues();
            }
        }
    }

    /// <summary>
    /// Lowers the bet to 1 first, then the lines one at a time, until totalBet fits the coins, and
    /// then calls SpinClickHandle, which now passes. If it is still too high at 1 line, it returns
    /// without spinning, and shows the lost-game dialog only when no win is pending.
    /// </summary>
    private void adjustBetToCurrentBalance() {
        Debug.Log("Adjust bet ballance");
        while (PlayerController.Data.totalBet > PlayerController.Data.coins) {
            if (PlayerController.Data.currentBet > 1) { 
                PlayerController.Player.decreaseBet();
            } else {
                if (PlayerController.Data.lines == 0) {
                    // A line count of 0 is set to 8 before the lines are lowered further.
                    PlayerController.Data.lines = 8;
                    gameBarsController.selectActivePaylines();
                } else if (PlayerController.Data.lines > 1) {
                    PlayerController.Data.lines--;
                    gameBarsController.selectActivePaylines();
                } else {
                    if (PlayerController.Data.currentWin == 0) {
                        lostGameWindow.SetActive(true);
                        lostGameDialogVisible = true;
                    }
                    return;
                }
            }
        }

        SpinClickHandle();
    }

    public void OnHold0Clicked() {
        // Each hold refuses to turn on when the other two are held, so at most two holds are on at
        // once.
        if (holdStates[1] && holdStates[2]) {
            return;
        }

        HoldClicked(0);
    }

    public void OnHold1Clicked() {
        if (holdStates[0] && holdStates[2]) {
            return;
        }

       HoldClicked(1);
    }

    public void OnHold2Clicked() {
        if (holdStates[0] && holdStates[1]) {
            return;
        }

        HoldClicked(2);
    }

    /// <summary>
    /// Toggles one hold flag and its pressed look. It does nothing while spinning or when canHold
    /// is false.
    /// </summary>
    private void HoldClicked(int i) {
        if (isSpinning() || !canHold) {
            return;
        }
        if (holdStates[i]) {
            getHoldButton(i).GetComponent<AnimationScriptButton>().setOffPressedState();
            holdStates[i] = false;
        } else {
            getHoldButton(i).GetComponent<AnimationScriptButton>().setOnPressedState();
            holdStates[i] = true;

        }
    }

    GameObject getHoldButton(int i) {
        switch (i) {
            case 0:
                return hold0button;
            case 1:
                return hold1button;
            case 2:
                return hold2button;
            default:
                return hold0button;
        }
    }

    /// <summary>
    /// Blocked during the chests and the bonus game. Opening the paytable while the tutorial is at
    /// step 12 runs the final tutorial call.
    /// </summary>
    public void OnPaytableClick() {
        if (currentState == GameState.SPINNING_FINISHED_CHESTS || gameBarsController.BONUS_GAME) {
            return;
        }

        if (TUTORIAL_ON) {
            if (tutorialState == 12) {
                TutorialClick();

            }
        }

        changeGameState(GameState.PAYTABLE);
        pauseTime = Time.time;
        paytablePaylinesWindow.SetActive(true);
    }

    public void OnPauseClick() {
        if (currentState == GameState.SPINNING_FINISHED_CHESTS || !GameController.canPause) {
            return;
        }

        changeGameState(GameState.MENU);
        pauseTime = Time.time;
        menuWindow.SetActive(true);
    }

    /// <summary>
    /// exitGameDialogVisible makes Update ignore the Escape key until noExitGame clears it.
    /// </summary>
    public void OnBackKeyClick() {
        if (currentState == GameState.SPINNING_FINISHED_CHESTS || !GameController.canPause) {
            return;
        }

        changeGameState(GameState.MENU);
        pauseTime = Time.time;
        exitGameDialogVisible = true;
        exitGameWindow.SetActive(true);
    }

    private IEnumerator delayOnlyOnce() {
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// In the tutorial, at most 9 lines can be selected. At step 2 with 5 lines, the dialog is
    /// hidden before the first change. During free spins the lines do not change.
    /// </summary>
    public void OnLineClicked() {
        if (isSpinning()) {
            return;
        }

        if (TUTORIAL_ON && PlayerController.Data.lines == 9) {
            return;
        }

        if (TUTORIAL_ON && PlayerController.Data.lines == 5 && tutorialState == 2) {
            TutorialClick();
        }

        Log.l("LineClick");

        if (PlayerController.Data.numberOfFreeSpins == 0) {
            gameBarsController.cyclePaylines();
        }

        // Step 3 shows once the player has cycled up to 9 lines.
        if (TUTORIAL_ON && tutorialState == 3 && PlayerController.Data.lines == 9) {
            StartCoroutine(delayedTutorialClick());
        }
    }

    private IEnumerator highlightLineHeader() {
        lineText.setOnState();
        yield return new WaitForSeconds(0.2f);
        lineText.setOffState();
    }

    public void OnPlusPressed() {
        if (plusMinusPressed) {
            return;
        }

        plusMinusPressed = true;

        if (isSpinning()) {
            return;
        }

        if (PlayerController.Data.numberOfFreeSpins == 0) {
            // At tutorial step 5 with a bet of 5, plus is ignored until the release moves the
            // tutorial on. The first press moves it from step 4.
            if (TUTORIAL_ON && tutorialState == 5 && PlayerController.Data.currentBet == 5) {
                return;
            } else {
                betText.setOnState();
                totalText.setOnState();

                PlayerController.Player.increaseBet();
          
                if (!TUTORIAL_ON) {
                    // Holding plus repeats the change only outside the tutorial.
                    StartCoroutine("quickBetChange", true);
                } else {
                    if (tutorialState == 4) {
                        TutorialClick();
                    }
                }
            }
        }
    }

    public void OnPlusReleased() {
        if (!plusMinusPressed) {
            return;
        }

        plusMinusPressed = false;

        // Once the bet reaches 5 at step 5, releasing plus moves the tutorial on after 0.25 s.
        if (TUTORIAL_ON && tutorialState == 5 && PlayerController.Data.currentBet == 5) {
             StartCoroutine(delayedTutorialClick());
        }
        StopCoroutine("quickBetChange");
        betText.setOffState();
        totalText.setOffState();
    }

    public void OnMinusPressed() {
        if (plusMinusPressed) {
            return;
        }

        plusMinusPressed = true;

        if (isSpinning()) {
            return;
        }

        if (PlayerController.Data.numberOfFreeSpins == 0) {
            betText.setOnState();
            totalText.setOnState();

            PlayerController.Player.decreaseBet();
            // Unlike plus, minus starts repeating during the tutorial too.
            StartCoroutine("quickBetChange", false);

            if (tutorialState == 4 && TUTORIAL_ON) {
                TutorialClick();
            }

        }
    }

    public void OnMinusReleased() {
        if (!plusMinusPressed) {
            return;
        }

        plusMinusPressed = false;

        StopCoroutine("quickBetChange");
        betText.setOffState();
        totalText.setOffState();
        plusMinusPressed = false;
    }

    /// <summary>
    /// Ignored while a win is being transferred or a win animation is playing. Red passes false to
    /// ShowCard and black passes true, and both buttons are then dimmed.
    /// </summary>
    public void OnRedClicked() {

        if (takeWinLock || AnimationWin.isAnimationWin) {
            return;
        }
        if (currentState == GameState.SPINNING_FINISHED_TAKEWIN) {
            cardScript.ShowCard(false);
            redButtonAnim.setOffState();
            blackButtonAnim.setOffState();
        }
    }

    public void OnBlackClicked() {
        if (takeWinLock || AnimationWin.isAnimationWin) {
            return;
        }
        if (currentState == GameState.SPINNING_FINISHED_TAKEWIN) {
            cardScript.ShowCard(true);
            redButtonAnim.setOffState();
            blackButtonAnim.setOffState();
        }
    }

    /// <summary>
    /// Repeats after 0.8 s. The interval is 0.1 s until 1.5 s, then 0.05 s, then 0.025 s after 2.3
    /// s and 0.01 s after 3 s. After 3.8 s there is an extra frame wait, and after 4 s each pass
    /// makes five changes. It runs until the release stops it by name.
    /// </summary>
    private IEnumerator quickBetChange(bool increase) {
        float startTime = Time.time;
        yield return new WaitForSeconds(0.8f);
        while (true) {
            if (increase) {
                if (Time.time - startTime > 4f) {
                    PlayerController.Player.increaseBet();
                    PlayerController.Player.increaseBet();
                    PlayerController.Player.increaseBet();
                    PlayerController.Player.increaseBet();
                }

                PlayerController.Player.increaseBet();

            } else {
                if (Time.time - startTime > 4f) {
                    PlayerController.Player.decreaseBet();
                    PlayerController.Player.decreaseBet();
                    PlayerController.Player.decreaseBet();
                    PlayerController.Player.decreaseBet();
                }

                PlayerController.Player.decreaseBet();
            }

            if (Time.time - startTime > 3.8f) {
                yield return new WaitForEndOfFrame();
            }

            if (Time.time - startTime > 3f) {
                yield return new WaitForSeconds(0.01f);
            } else if (Time.time - startTime > 2.3f) {
                yield return new WaitForSeconds(0.025f);
            } else if (Time.time - startTime > 1.5f) {
                yield return new WaitForSeconds(0.05f);
            } else {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
    public void BackFromPaytableClicked() {
        paytablePaylinesWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
    }


    public void Update()
    {



        // Any input resets the idle timer, and only a rate of exactly 15 is raised back to 30.
        if (Input.anyKey || Input.touchCount > 0)
        {
            lastInputTime = Time.time;
            if (Application.targetFrameRate==15){
                Application.targetFrameRate = 30;
            }
        }

        // After 20 s without input, and while not spinning, the frame rate drops to 15.
        if (!isSpinning() && Time.time - lastInputTime > 20)
        {

            Application.targetFrameRate = 15;
        }

        if (exitGameDialogVisible || lostGameDialogVisible || !canPause) {
            return;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // The finished-spin states ignore Escape, the paytable closes itself, and idle,
            // spinning or take-win open the exit dialog unless the tutorial is running.
            switch (currentState) {
                case GameState.SPINNING_FINISHED:

                case GameState.SPINNING_FINISHED_TIPCARD:

                case GameState.SPINNING_FINISHED_CHESTS:
                  

                    break;
                case GameState.PAYTABLE:
                    paytablePaylinesWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
                    break;

                case GameState.IDLE:

                case GameState.SPINNING:

                case GameState.SPINNING_FINISHED_TAKEWIN:

                    if (TUTORIAL_ON)
                    {
                        break;
                    }

                    OnBackKeyClick();
                    break;

                default:
                    break;


            }
        }
    }

    /// <summary>
    /// The state to return to is read before changeGameState overwrites previousState. Going back
    /// into IDLE runs its entry code again, which saves and clears the holds.
    /// </summary>
    public void onHideSubmenu() {
        wholePauseTime += Time.time - pauseTime;
        changeGameState(previousState);
    }

    /// <summary>
    /// Stores the music choice and starts playback. The choice is saved with the next
    /// PlayerController.Save.
    /// </summary>
    public void startMusic() {
        PlayerController.Data.music = true;
        audioSource.Play();
    }

    public void stopMusic() {
        PlayerController.Data.music = false;
        audioSource.Stop();
    }

    public void startSounds() {
        PlayerController.Data.sounds = true;
    }

    public void stopSounds() {
        PlayerController.Data.sounds = false;
    }

    /// <summary>
    /// True for every spin and finished-spin state, so line, bet and hold input is blocked until
    /// IDLE. PAYTABLE and MENU count as not spinning.
    /// </summary>
    public bool isSpinning() {
        return currentState == GameState.SPINNING || currentState == GameState.SPINNING_FINISHED || currentState == GameState.SPINNING_FINISHED_TAKEWIN || currentState == GameState.SPINNING_FINISHED_CHESTS || currentState == GameState.SPINNING_FINISHED_TIPCARD;
    }

    public void PaylineClicked(int payline) {
        Log.l("Payline CLicked: " + payline);
        gameBarsController.selectSinglePayline(payline, true);
    }

    public void yesExitGame() {
        // Application.Quit has no effect in the Unity editor.
        Application.Quit();
    }

    public void noExitGame() {
        exitGameWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
        exitGameDialogVisible = false;
    }

    public void yesResetLostGame() {
        PlayerController.Player.resetPlayerData(false);
        lostGameWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
        lostGameDialogVisible = false;
        // Stops the hold blink loop, which would otherwise keep lighting the hold buttons after
        // the reset.
        GameController.Game.StopCoroutine("lightUpHoldButtons");
    }

    public void noResetLostGame() {
        lostGameWindow.GetComponent<AnimationSubscreen>().HidePaylines(false);
        lostGameDialogVisible = false;
    }

    public void TopLogoTap() {
        // DOTween punch of 10 units upward for 0.15 s, with vibrato 10 and elasticity 1.
        topLogo.DOPunchAnchorPos(new Vector3(0, 10, 0), 0.15f, 10, 1f);
    }



}
