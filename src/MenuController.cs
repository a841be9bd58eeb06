/*
 * Drives the pause menu by sliding panels in and out with DOTween and tracking the open panel in
 * subState. Buttons and the Escape key in Update call show and hide pairs; each show slides its
 * parent panel off to x -1440 and the target to x 0, and each hide does the reverse.
 * resetSubstateAfterDelay then moves subState up one level once the slide is done. Music and sound
 * buttons read PlayerController.Data, update their localized labels through the set*State methods,
 * and save the player data after each change.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class MenuController : MonoBehaviour 
{
	public GameObject mainMenu;
	public GameObject optionsMenu;
	public GameObject subMenu;
	public GameObject Instructions;
	public GameObject Languages;
	public GameObject ResetGame;
	public GameObject about;
	public GameObject background;
	/// <summary>
	/// Indexed by language id: entry i is the button for the language that OnChangeLanguage maps
	/// from id i.
	/// </summary>
	public List<AnimationScriptItem> langButtonsList;

	public GameObject musicButton;
	public GameObject soundsButton;
	private AnimationScriptItem animMusic;
	private AnimationScriptItem animSounds;

	public ScrollRect instructionsScroll;
	
	/// <summary>
	/// Slide durations in seconds; the returning panel also waits 0.1 s before it moves.
	/// </summary>
	private float 	SHOW_TIME = 0.35f;
	private float 	HIDE_TIME = 0.25f;
	
	//States
	public int subState = 0;
	/// <summary>
	/// LANGUAGES, ABOUT and RESET are screens opened from OPTIONS, so resetSubstateAfterDelay sends
	/// them back to OPTIONS, not to 0.
	/// </summary>
	private const int INSTRUCTIONS = 1;
	private const int OPTIONS = 2;
	private const int LANGUAGES = 21;
	private const int ABOUT = 22;
	private const int RESET = 23;
	
	void Awake()
	{
		background.SetActive(false); //ova sepak se aktivira zosto e child od canvas...
	}

	void Start () 
	{
		animMusic = musicButton.GetComponent<AnimationScriptItem>();
		animSounds = soundsButton.GetComponent<AnimationScriptItem>();
		
		subState = 0;
		// The audio labels and the language highlight are set 0.3 s after Start rather than here.
		StartCoroutine(lateInitAudioTexts());
	}
	
    private void OnEnable()
    {
        background.SetActive(true);
        // A zero-length tween, so the background snaps to the origin when the menu is enabled.
        background.transform.DOLocalMove(new Vector3(0, 0, 0), 0f).SetEase(Ease.Linear);
    }
	
	void OnDisable()
	{
		// While the exit dialog is showing, the background stays on screen; otherwise it jumps to
		// y 1920 and is then deactivated.
		if (!GameController.Game.exitGameDialogVisible)
		{
			background.transform.DOLocalMove(new Vector3(0, 1920, 0), 0f).SetEase(Ease.Linear).OnComplete(() =>
			{
				background.SetActive(false);
			});
		}
	}
	
	IEnumerator lateInitAudioTexts()
	{
		yield return new WaitForSeconds(0.3f);
		
		initAudioButtonTexts();
		changeActiveLangSprite();
	}
	
	//mainmenu
	public void OnResumeClicked()
	{
        GetComponent<AnimationSubscreen>().HidePaylines(false);
    }
	
	public void OnExitClicked()
	{
        GameController.Game.exitGameDialogVisible = true;
        GetComponent<AnimationSubscreen>().HidePaylines(true);
		GameController.Game.exitGameWindow.SetActive(true);
	}

	//reset dialog
	public void resetClicked(bool yes)
	{
        if (yes)
        {
            PlayerController.Player.resetPlayerData(false);
            // The game shows again right after the reset. hideReset's return of the options panel
            // is completed at once, so its delayed tween can't pull the panel back from hideOptions.
            hideReset();
            optionsMenu.GetComponent<RectTransform>().DOKill(true);
            hideOptions();
            GetComponent<AnimationSubscreen>().HidePaylines(false);

            // Set at once, with no delayed reset, because the whole options stack is closing.
            subState = 0;
        }
        else
        {
            hideReset();
            // "No" only closes the reset dialog; after 0.5 s subState goes from RESET back to
            // OPTIONS.
            StartCoroutine("resetSubstateAfterDelay");
        }
    }
	
	//options
	public void OnOptionsBackClicked()
	{
		hideOptions();
		// subState is OPTIONS here, so the coroutine sets it to 0.
		StartCoroutine("resetSubstateAfterDelay");
	}
	
	
	//mainMenu
	public void OnInstructionClicked()
	{
		showInstructions();
	}
	
	//mainMenu
	public void OnOptionsClicked()
	{
		showOptions();
	}

	public void OnLanguagesClicked()
	{
		showLanguages();
	}

	//LANGUAGE dlg
	public void OnChangeLanguage(int id)
	{
		// The id is stored even if it is not 0 to 5; then no case matches and the language stays
		// unchanged.
		PlayerController.Data.lang = id;
		
		switch(id)
		{
			case 0: LanguageManager.Instance.ChangeLanguage("en"); break;
			case 1: LanguageManager.Instance.ChangeLanguage("de"); break;
			case 2: LanguageManager.Instance.ChangeLanguage("es"); break;
			case 3: LanguageManager.Instance.ChangeLanguage("fr"); break;
			case 4: LanguageManager.Instance.ChangeLanguage("it"); break;
			case 5: LanguageManager.Instance.ChangeLanguage("pt-BR"); break;
		}
			
		// Labels are rebuilt after the switch so that "music", "sounds", "on" and "off" use the
		// new language.
		changeActiveLangSprite();
		initAudioButtonTexts();
		TextController.Texts.reloadCoinsValues();
		
		PlayerController.Save();	//da bide PlayerData.lang saved
		
		hideLanguages();
	}

	private void changeActiveLangSprite()
	{
		// The current language button gets full alpha and the others 0.6; null entries are
		// skipped.
		for (int i = 0; i < langButtonsList.Count; i++)
		{
			if (langButtonsList[i] != null)
			{
				if (PlayerController.Data.lang == i)
					langButtonsList[i].image.color = new Color(1f, 1f, 1f, 1f);
				else
					langButtonsList[i].image.color = new Color(1f, 1f, 1f, 0.6f);
			}
		}
	}

	public void OnMusicClicked()
	{
		// Which branch runs depends on the stored music flag; this method never writes the flag
		// itself.
		if (PlayerController.Data.music)
		{
			GameController.Game.stopMusic();
			setMusicOffState();
		}
		else
		{
			GameController.Game.startMusic();
			setMusicOnState();
		}
		
		PlayerController.Save();
	}
	
	public void OnSoundsClicked()
	{
		if (PlayerController.Data.sounds)
		{
			// The sound state is applied before stop or start, which is the reverse of the music
			// order; setSounds*State also calls disable or enableSounds on the player.
			setSoundsOffState();
			GameController.Game.stopSounds();
		}
		else
		{
			setSoundsOnState();
			GameController.Game.startSounds();
		}
		
		PlayerController.Save();
	}

	/// <summary>
	/// Runs at startup, when Languages opens and after a language change, so it refreshes the
	/// labels; the sound branch also calls enable or disableSounds again.
	/// </summary>
	private void initAudioButtonTexts()
	{
		if (PlayerController.Data.music)
		{
			setMusicOnState();
		}
		else
		{
			setMusicOffState();
		}
		
		if (PlayerController.Data.sounds)
		{
			setSoundsOnState();
		}
		else
		{
			setSoundsOffState();
		}
	}

	private void setMusicOffState()
	{
		animMusic.setOffState();
		
		//OFF
		musicButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("music") + " " + LanguageManager.Instance.GetTextValue("off");
		refreshFont(musicButton.GetComponentInChildren<Text>());
	}

	private void setMusicOnState()
	{
		animMusic.setOnState();

		//ON
		musicButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("music") + " " + LanguageManager.Instance.GetTextValue("on");
		refreshFont(musicButton.GetComponentInChildren<Text>());
	}

	private void setSoundsOffState()
	{
		animSounds.setOffState();
		
		soundsButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("sounds") + " " + LanguageManager.Instance.GetTextValue("off");
		PlayerController.Player.disableSounds();
		refreshFont(soundsButton.GetComponentInChildren<Text>());
	}
	
	private void setSoundsOnState()
	{
		animSounds.setOnState();
		
		soundsButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("sounds") + " " + LanguageManager.Instance.GetTextValue("on");
		PlayerController.Player.enableSounds();
		refreshFont(soundsButton.GetComponentInChildren<Text>());
	}
	
	public static void refreshFont(Text textObject)
	{
	}

	public void OnResetClicked()
	{
		showReset();
	}

	public void OnAboutClicked()
	{
		showAbout();
	}
	
	//INSTRUCTIONS
	
    private void showInstructions()
    {
        // 1 is the top of a ScrollRect, so Instructions always open at their start.
        instructionsScroll.verticalNormalizedPosition = 1f;

        subState = INSTRUCTIONS;
        subMenu.SetActive(true);

        // The main menu moves off linearly while the sub panel overshoots into place 0.1 s later.
        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440f, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        // subMenu is one shared frame whose size is set for each screen: 995x1506 here, and 953
        // wide by 1071, 480 or 1110 for languages, reset and about.
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(995, 1506), 0.1f);

        Instructions.SetActive(true);
    }

    public void hideInstructions()
    {
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440f, HIDE_TIME).SetEase(Ease.Linear);
        // Deactivation waits for the returning tween, so the content stays visible while it slides
        // out.
        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            subMenu.SetActive(false);
            Instructions.SetActive(false);
        });
        // Called with the IEnumerator rather than by name; from INSTRUCTIONS this gives subState
        // 0.
        StartCoroutine(resetSubstateAfterDelay());
    }

    private void showOptions()
    {
        subState = OPTIONS; //2
        optionsMenu.SetActive(true);

        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440f, SHOW_TIME).SetEase(Ease.Linear);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
    }

    /// <summary>
    /// Does not touch subState; callers start resetSubstateAfterDelay themselves or set the state
    /// directly.
    /// </summary>
    private void hideOptions()
    {
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(1440f, HIDE_TIME).SetEase(Ease.Linear);
        mainMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            optionsMenu.SetActive(false);
        });

        
    }

    private void showLanguages()
    {
        subState = LANGUAGES;
        subMenu.SetActive(true);

        // This screen is opened from options, so the options panel slides away and the main menu
        // stays off-screen.
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440f, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(953, 1071), 0.1f);

        Log.l(" " + subMenu.GetComponent<RectTransform>().sizeDelta);

        Languages.SetActive(true);
        changeActiveLangSprite();
        // Runs the delayed label and highlight refresh again each time this screen opens.
        StartCoroutine(lateInitAudioTexts());
    }

    public void hideLanguages()
    {
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440f, HIDE_TIME).SetEase(Ease.Linear);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            Languages.SetActive(false);
            subMenu.SetActive(false);
        });
        StartCoroutine("resetSubstateAfterDelay");
    }

    public void showReset()
    {
        subState = RESET;
        subMenu.SetActive(true);

        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440f, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(953, 480), 0.1f);

        ResetGame.SetActive(true);
    }

    private void hideReset()
    {
        // Like hideOptions, it leaves subState to the caller.
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440f, HIDE_TIME).SetEase(Ease.Linear);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            ResetGame.SetActive(false);
            subMenu.SetActive(false);
        });
        
    }

    private void showAbout()
    {
        subState = ABOUT;
        subMenu.SetActive(true);

        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(-1440f, SHOW_TIME).SetEase(Ease.Linear);
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(0, SHOW_TIME).SetEase(Ease.OutBack).SetDelay(0.1f);
        subMenu.GetComponent<RectTransform>().DOSizeDelta(new Vector2(953, 1110), 0.1f);

        about.SetActive(true);
    }

    public void hideAbout()
    {
        subMenu.GetComponent<RectTransform>().DOLocalMoveX(1440f, HIDE_TIME).SetEase(Ease.Linear);
        optionsMenu.GetComponent<RectTransform>().DOLocalMoveX(0, HIDE_TIME).SetEase(Ease.OutBack).SetDelay(0.1f).OnComplete(() =>
        {
            about.SetActive(false);
            subMenu.SetActive(false);
        });
        StartCoroutine("resetSubstateAfterDelay");
    }
	
    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape is ignored unless the game is in the MENU state.
            GameState state = GameController.currentState;

            if (state == GameState.MENU)
            {
                // subState 0 closes the whole menu; any other known state hides its own screen and
                // moves up one level.
                if (subState == 0) //MAIN MENU
                    GetComponent<AnimationSubscreen>().HidePaylines(false);
                else if (subState == INSTRUCTIONS)
                    hideInstructions();
                else if (subState == LANGUAGES)
                    hideLanguages();
                else if (subState == OPTIONS)
                {
                    hideOptions();
                    StartCoroutine("resetSubstateAfterDelay");
                }
                else if (subState == RESET)
                {
                    hideReset();
                    StartCoroutine("resetSubstateAfterDelay");
                }
                else if (subState == ABOUT)
                    hideAbout();
            }
        }
    }
	
	IEnumerator resetSubstateAfterDelay()
	{
		// 0.5 s is longer than the return slide (0.1 s delay + 0.25 s = 0.35 s), so the state
		// changes only after the panel has arrived.
		yield return new WaitForSeconds(0.5f);

        if (subState == LANGUAGES || subState == ABOUT || subState == RESET)
            subState = OPTIONS;
        else
            subState = 0;
	}
}
