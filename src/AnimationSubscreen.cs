/*
 * Slides a panel between an off-screen rest position and the world origin with DOTween, and can
 * slide and toggle a background along with it. ShowDialog records the rest position from the
 * RectTransform the first time it runs. The hide methods tween back to that recorded point, so the
 * panel must start off-screen in the scene. OnEnable shows the panel every time the object is
 * activated, and HidePaylines deactivates it at the end, so the next activation plays the entrance
 * again.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class AnimationSubscreen : MonoBehaviour
{
    [SerializeField]
    private Vector3 defaultPosition;
    public Transform background;
    public bool fadeEffect;

    /// <summary>
    /// HideDialog and HideDialogTutorial set this. Once it is true, ShowDialog keeps the stored
    /// defaultPosition instead of reading the current position again.
    /// </summary>
    private bool wasHidden = false;

    public void OnEnable()
    {
        ShowDialog();
        if(background != null)
        {
            background.gameObject.SetActive(true);
            background.transform.DOMove(new Vector3(0, 0, 0), 0f).SetEase(Ease.Linear);
        }
    }

    public void HidePaylines(bool doNotChangeBg = false)
    {
        if(background != null && !doNotChangeBg)
        {
            background.transform.DOLocalMove(new Vector3(0,1920,0), 0.1f).SetEase(Ease.InBack).OnComplete(() =>
            {
                background.gameObject.SetActive(false);
            });
        }
        // Unless doNotChangeBg is set, GameController.Game.onHideSubmenu is called only after the
        // 0.1 s return tween ends. The panel then deactivates itself.
        this.transform.DOMove(defaultPosition, 0.1f).SetLoops(1).SetEase(Ease.Linear).OnComplete(() =>
        {
            if(!doNotChangeBg)
            {
                GameController.Game.onHideSubmenu();
            }
            this.gameObject.SetActive(false);
        });
    }

    public void HideDialogRightAndShow()
    {
        Vector3 target = defaultPosition;
        // Mirrors the rest point to the positive side. A rest x of -800 gives a target of 800, so
        // the panel leaves to the right, snaps back to its rest point and enters again.
        target.x = Math.Abs(defaultPosition.x);

        this.transform.DOMove(target, 0.2f).SetLoops(1).SetEase(Ease.Linear).OnComplete(() =>
        {
            this.gameObject.transform.GetComponent<RectTransform>().position = defaultPosition;
            ShowDialog();
        });
    }

    public void HideDialogTutorial()
    {
        wasHidden = true;
        this.transform.DOMove(defaultPosition, 0.25f).SetLoops(1).SetEase(Ease.Linear);
        if(background != null)
        {
            background.gameObject.SetActive(false);
        }
    }

    public void HideDialog()
    {
        wasHidden = true;
        this.transform.DOMove(defaultPosition, 0.25f).SetLoops(1).SetEase(Ease.Linear);
        if(background != null)
        {
            background.gameObject.SetActive(false);
        }
    }

    public void ShowDialog()
    {
        if(!wasHidden)
        {
            defaultPosition = this.transform.GetComponent<RectTransform>().position;
        }
        this.transform.DOMove( new Vector3(0,0,0), 0.35f).SetDelay(0.03f).SetLoops(1).SetEase(Ease.OutBack).OnComplete(()=>
        {
            if(fadeEffect)
            {
                this.transform.DOScaleY(1,0.2f);
            }
        });

        if(background != null)
        {
            background.gameObject.SetActive(true);
            background.transform.DOMove(new Vector3(0, 0, 0), 0f).SetEase(Ease.Linear);
        }
    }
}
