/*
 * Plays a timed win celebration. The panel and a background image grow in with an elastic ease,
 * and two side guns slide in from beyond the canvas edges. The guns fire particle bursts one after
 * the other and slide out, then everything shrinks away and deactivates. showWinGraphics starts
 * the sequence as a coroutine, and the static isAnimationWin flag stays true until the final
 * shrink tween completes. That final callback restores the gun positions and re-enables the
 * paytable button, the pause button and GameController.canPause.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimationWin : MonoBehaviour
{
    public enum WinType
    {
        NORMAL,
        GREAT,
        JACKPOT
    }
    public ParticleSystem winParticles;
    public RectTransform leftGun;
    public RectTransform rightGun;
    public AudioSource winSound;
    public AudioSource greatWinSound;
    public AudioSource jackpotSound;
    public WinType winType = WinType.NORMAL;

    public static bool isAnimationWin = false;

    private ParticleSystem leftParticles;
    private ParticleSystem rightParticles;

    public Image winBackgroundImg;
    public Sprite[] winBgSprites;
    private Transform bgTransform;

    private Coroutine backgroundAnimation_Coroutine;

    private void Start()
    {
        // Each gun's particle system is taken from its first child. The panel starts at zero scale
        // so the entrance tween grows it from nothing.
        leftParticles = leftGun.GetChild(0).GetComponent<ParticleSystem>();
        rightParticles = rightGun.GetChild(0).GetComponent<ParticleSystem>();
        this.transform.localScale = new Vector3(0, 0, 0);
        // The off-screen rest x is 225 beyond each canvas edge. On a 1080-wide canvas that is -765
        // and 765.
        leftGun.localPosition = new Vector3(-GameController.canvasSize.x / 2 - 225, -23, 0);
        rightGun.localPosition = new Vector3(GameController.canvasSize.x / 2 + 225, -23, 0);

        bgTransform = winBackgroundImg.transform;
    }

    private void AnimateBackground_Start()
    {
        backgroundAnimation_Coroutine = StartCoroutine(BackgroundAnimation_Coroutine());
    }

    private IEnumerator BackgroundAnimation_Coroutine()
    {
        bool img0 = true;
        // Alternates between the first two sprites every 0.1 s until stopped, so winBgSprites
        // needs at least two entries.
        while(true)
        {
            if(img0)
            {
                winBackgroundImg.sprite = winBgSprites[0];
            }
            else
            {
                winBackgroundImg.sprite = winBgSprites[1];
            }
            img0 = !img0;
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void AnimateBackground_Stop()
    {
        // The null check means stopping does nothing when the flicker was never started.
        if(backgroundAnimation_Coroutine != null)
        {
            StopCoroutine(backgroundAnimation_Coroutine);
        }
    }

    public void showWinGraphics()
    {
        StartCoroutine(showAndHide());
    }

    private IEnumerator showAndHide()
    {
        isAnimationWin = true;
        leftGun.gameObject.SetActive(true);
        rightGun.gameObject.SetActive(true);
        winBackgroundImg.enabled = true;
        yield return new WaitForEndOfFrame();
        // Completing and killing any tweens still running on the background keeps an earlier
        // shrink from fighting this grow.
        bgTransform.DOKill(true);
        bgTransform.DOScale(1, 0.7f).SetEase(Ease.OutElastic);
        this.transform.DOScale(1, 0.7f).SetEase(Ease.OutElastic);

        AnimateBackground_Start();

        winParticles.Play();

        yield return new WaitForSeconds(0.1f);

        // Only GREAT and JACKPOT wins get an opening sound. A NORMAL win plays only winSound
        // later.
        if(PlayerController.Data.sounds)
        {
            if(winType == WinType.GREAT)
            {
                greatWinSound.Play();
            }
            else if(winType == WinType.JACKPOT)
            {
                jackpotSound.Play();
            }
        }
        // Timeline after the 0.1 s wait: the guns slide to x ±239, with the right one starting
        // 0.15 s later. They fire 0.5 s and 0.75 s in and leave at 1.6 s, and the panel shrinks at
        // 1.8 s.
        leftGun.DOLocalMoveX(-239, 0.25f);
        rightGun.DOLocalMoveX(239, 0.25f).SetDelay(0.15f);

        yield return new WaitForSeconds(0.5f);

        if(PlayerController.Data.sounds)
        {
            winSound.Play();
        }
        leftParticles.Play();
        leftGun.DOPunchAnchorPos(new Vector2(50, -50), 0.15f, 10, 1f);


        yield return new WaitForSeconds(0.25f);

        rightParticles.Play();
        rightGun.DOPunchAnchorPos(new Vector2(-50, -50), 0.15f, 10, 1f);


        yield return new WaitForSeconds(0.85f);

        leftGun.DOLocalMoveX(-GameController.canvasSize.x / 2 - 225, 0.5f);
        rightGun.DOLocalMoveX(GameController.canvasSize.x / 2 + 225, 0.5f);

        yield return new WaitForSeconds(0.2f);

        bgTransform.DOScale(0, 0.5f).SetEase(Ease.InElastic);
        this.transform.DOScale(0, 0.5f).SetEase(Ease.InElastic).OnComplete(()=>
        {
            leftGun.localPosition = new Vector3(-GameController.canvasSize.x / 2 - 225, -23, 0);
            rightGun.localPosition = new Vector3(GameController.canvasSize.x / 2 + 225, -23, 0);

            this.gameObject.SetActive(false);

            AnimateBackground_Stop();
            this.winBackgroundImg.enabled = false;

            isAnimationWin = false;
            GameController.Game.paytableButton.GetComponent<AnimationScriptButton>().setOffState();
            GameController.Game.paytableButton.GetComponent<Button>().interactable = true;
            GameController.Game.pauseButton.GetComponent<AnimationScriptButton>().setOffState();
            GameController.Game.pauseButton.GetComponent<Button>().interactable = true;
            GameController.canPause = true;
        });
    }
}
