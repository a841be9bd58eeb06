/*
 * Runs a red-or-black guessing card. ShowCard picks a card ID and plays a flip, and while the card
 * is edge-on it swaps in the face sprite. It then reports a win through doubleWin, or a loss
 * through removeWinCoins with a frowning-face animation. cardVisible locks the card from the guess
 * until the hide animation has restored the back sprite, so ShowCard and warpCard do nothing in
 * between. Sprite index 0 is the card back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using DG.Tweening;

public class Card : MonoBehaviour
{
    [SerializeField]
    private Sprite[] cardSprite = new Sprite[28];
    private Sprite defaultCardSprite;

    private System.Random random;
    private Image cardImage;

    public AudioSource flipSound;
    public AudioSource loseSound;
    public Transform noWinSmile;

    private const float LoseShowDuration = 1f;
    private int cardID;
    public bool cardVisible;

    private bool guessedBlack;

    /// <summary>
    /// The ranges are half-open: IDs 1 to 13 are black and 14 to 26 are red. ID 27 is the joker,
    /// which wins whichever colour was guessed.
    /// </summary>
    private int[] blackCards = { 1, 14 };
    private int[] redCards = { 14, 27 };
    private int[] jokerCard = { 27, 28 };

    void Awake()
    {
        noWinSmile.localScale = new Vector3(0, 0, 0);
    }

    void Start()
    {
        random = new System.Random();
        defaultCardSprite = cardSprite[0];
        cardImage = GetComponent<Image>();
        cardImage.sprite = defaultCardSprite;

    }

    private int getRandomCard()
    {
        // The upper bound is exclusive, so IDs run from 1 to 27 and the joker can be drawn.
        return random.Next(1, 28);
    }

    public void warpCard()
    {
        if (cardVisible)
        {
            return;
        }
        // Squashes the card to 0.8 by 1.2 over 0.2 s, then rewinds the tween so the scale returns
        // to where it started.
        transform.DOScale(new Vector3(0.8f, 1.2f, 1f), 0.2f).SetEase(Ease.Linear).OnComplete(()=>
        {
            transform.DORewind(true);
        });
    }

    public void ShowCard(bool black)
    {
        if (cardVisible)
        {
            return;
        }
        guessedBlack = black;
        cardVisible = true;
        // At tutorial state 10 the draw is limited to the guessed colour's range, so the guess
        // always wins.
        if (GameController.TUTORIAL_ON && GameController.tutorialState == 10)
        {
            Log.l("Tutorial guess");
            if (guessedBlack)
            {
                cardID = random.Next(blackCards[0], blackCards[1]);
            }
            else
            {
                cardID = random.Next(redCards[0], redCards[1]);
            }
        }
        else
        {
            cardID = getRandomCard();
        }

        flipSound.Play();

        var flipSequence = DOTween.Sequence();
        // X collapses to 0 by 0.15 s while Y stretches to 1.25, and X reopens to 1.25 by 0.3 s. X
        // then collapses again by 0.45 s, and OnAnimationShowComplete runs while the card is
        // edge-on.
        flipSequence.Insert(0, transform.DOScaleX(0, 0.15f).SetLoops(1).SetEase(Ease.Linear));
        flipSequence.Join(transform.DOScaleY(1.25f, 0.2f).SetLoops(1));
        flipSequence.Insert(0.15f, transform.DOScaleX(1.25f, 0.15f).SetLoops(1).SetEase(Ease.Linear));
        flipSequence.Insert(0.3f, transform.DOScaleX(0, 0.15f).SetLoops(1).SetEase(Ease.Linear).OnComplete(OnAnimationShowComplete));
    }

    public void OnAnimationShowComplete()
    {
        if (cardID == jokerCard[0])
        {
            Log.l("Guessed card. JOKER!! WIN");
            GameController.Game.doubleWin();
            StartCoroutine(hideCardDelay());
        }
        else if (guessedBlack && cardID >= blackCards[0] && cardID < blackCards[1])
        {
            Log.l("Guessed black and WIN");
            GameController.Game.doubleWin();
            StartCoroutine(hideCardDelay());
        }
        else if (!guessedBlack && cardID >= redCards[0] && cardID < redCards[1])
        {
            Log.l("Guessed red and WIN");
            GameController.Game.doubleWin();
            StartCoroutine(hideCardDelay());
        }
        else
        {
            noWinSmile.DOMoveY(-2, 0.4f);
            noWinSmile.DOScale(1f, 0.4f).OnComplete(()=>
            {
                noWinSmile.DOShakePosition(0.5f, 18, 25, 90, false, true);
            });
            GameController.Game.removeWinCoins();
            StartCoroutine(hideCardDelayLose());
        }

        // The face sprite is set while X is 0, then X grows back to 1.25 to reveal it.
        cardImage.sprite = cardSprite[cardID];
        transform.DOScaleX(1.25f, 0.2f).SetLoops(1).SetEase(Ease.Linear);
    }

    IEnumerator hideCardDelayLose()
    {
        // On a loss the sound plays 0.4 s after the reveal. 1.1 s later the face retreats and the
        // card starts hiding.
        yield return new WaitForSeconds(0.4f);
        loseSound.Play();
        yield return new WaitForSeconds(LoseShowDuration + 0.1f);

        noWinSmile.DOScale(0f, 0.3f);
        noWinSmile.DOMoveY(-3.4791667f, 0.3f);

        hideCard();
    }

    IEnumerator hideCardDelay()
    {
        yield return new WaitForSeconds(1.5f);
        hideCard();
    }

    public void hideCard()
    {
        if (!cardVisible)
        {
            return;
        }
        transform.DOScaleX(0, 0.3f).SetLoops(1).OnComplete(onAnimationHideComplete);
    }

    public void onAnimationHideComplete()
    {
        // Restores the back sprite while the card is edge-on and returns both axes to 1.
        // cardVisible clears only when the X tween ends, which unlocks the next guess.
        cardImage.sprite = cardSprite[0];
        transform.DOScaleY(1f, 0.2f).SetLoops(1).SetEase(Ease.Linear);
        transform.DOScaleX(1, 0.2f).SetLoops(1).SetEase(Ease.Linear).OnComplete(() =>
        {
            cardVisible = false;
        });
    }
}
