using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Drives the intro: logo drops in, guns slide in and fire particle bursts, then everything leaves
/// the screen and the overlay fades out and deactivates itself.
/// </summary>
public class IntroAnimation : MonoBehaviour 
{
	public float yGunsPosition = -115f;
	public float xDiffFromZero = 780f;
	
	//components
	private RectTransform rectTransform;
	private UnityEngine.UI.Image bg;
	public RectTransform logo;
	public RectTransform leftGun;
	public RectTransform rightGun;
	public ParticleSystem leftParticles;
	public ParticleSystem rightParticles;
	
	
	void Start () 
	{
		rectTransform = GetComponent<RectTransform>();
		bg = GetComponent<UnityEngine.UI.Image>();
		
		// Parks the logo 235 above the top edge so it starts off screen; with a 1920 tall rect
		// that is y = 960 + 235 = 1195.
		logo.localPosition = new Vector3(0f, ((rectTransform.rect.size.y / 2f) + 235f), 0f);
		leftGun.localPosition = new Vector3(-xDiffFromZero, yGunsPosition, 0f);
		rightGun.localPosition = new Vector3(xDiffFromZero, yGunsPosition, 0f);

		// Hidden until Play so the off-screen start positions are never seen.
		logo.gameObject.SetActive(false);
		leftGun.gameObject.SetActive(false);
		rightGun.gameObject.SetActive(false);
	}

	public void Play() 
	{ 
		StartCoroutine(AnimationCoroutine());
	}

	IEnumerator AnimationCoroutine()
	{
		// Positions are recomputed below because only after this frame does the rect have its full
		// screen height.
		yield return new WaitForEndOfFrame();	//at the time of Play, rectTransform.rect.size.y is canvas height, but if we start with this at Awake or Start, it's not yet resized to full screen size vertically
		
		logo.localPosition = new Vector3(0f, ((rectTransform.rect.size.y / 2f) + 235f), 0f);
		leftGun.localPosition = new Vector3(-xDiffFromZero, yGunsPosition, 0f);
		rightGun.localPosition = new Vector3(xDiffFromZero, yGunsPosition, 0f);
		// Other layout reads this static size, so it must be set before the intro pieces become
		// visible.
		GameController.canvasSize = rectTransform.rect.size;		//adapt layout
		logo.gameObject.SetActive(true);
		leftGun.gameObject.SetActive(true);
		rightGun.gameObject.SetActive(true);
		
		logo.DOLocalMoveY(0f, 0.6f).SetEase(Ease.OutBounce);	
		yield return new WaitForSeconds(0.75f);
		
		//skok gore leve i desno po osata iz canvasot!!! 
		leftGun.DOLocalMoveX(-229f, 0.25f);
		// The 0.15 delay makes the right gun arrive after the left one.
		rightGun.DOLocalMoveX(229f, 0.25f).SetDelay(0.15f);
		yield return new WaitForSeconds(0.5f);
		
		
		//burst od sjajcinja 1
		leftParticles.Play();
		leftGun.DOPunchAnchorPos(new Vector2(50f, -50f), 0.15f, 10, 1f);
		yield return new WaitForSeconds(0.25f);
		
		
		//burst od sjajcinja 2 i sete desno
		rightParticles.Play();
		rightGun.DOPunchAnchorPos(new Vector2(-50f, -50f), 0.15f, 10, 1f);
		yield return new WaitForSeconds(0.8f);
		
		
		//logo gore van
		logo.DOLocalMoveY(((rectTransform.rect.size.y / 2f) + 235f), 0.4f);
		yield return new WaitForSeconds(0.15f);
		
		
		//levite i desnite da se sretnat na sredina
		leftGun.DOLocalMoveX(0f, 0.2f);
		rightGun.DOLocalMoveX(0f, 0.2f);
		
		
		//gi krenuvaat dole nadvor od ekranot...
		leftGun.DOLocalMoveY(-rectTransform.rect.size.y / 2f - 235f, 0.55f);
		rightGun.DOLocalMoveY(-rectTransform.rect.size.y / 2f - 235f, 0.55f);
		yield return new WaitForSeconds(0.35f);
		
		
		// Deactivating this object ends the intro; Play has to be called again to rerun it.
		bg.DOFade(0f, 0.4f).OnComplete(()=>
		{
			gameObject.SetActive(false);
		});	
	}
}
