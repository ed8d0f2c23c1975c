/*
 * Switches the game's screens by turning panels, the two cameras and the shop lights on and off.
 * It records the current screen in the static UiState, which the back-key poll reads to decide
 * between quitting and pausing. The settings handlers read and write PlayData flags and recolor or
 * restyle buttons to match them. Pause keeps Time.timeScale, mStage.GameState and UiState in step.
 * Leaving the shop or going home reloads the current scene instead of restoring panels one by one.
 * The static DOTween helpers give scale pop animations to any GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;

public class UiManager : MonoBehaviour {

    public enum UI_STATE{
        READY_SPLASH,
        READY_MAIN,
        READY_SETTING,
        READY_IAP,
        READY_GAMECENTER,
        READY_SHOP,
        PLAY_MAIN,
        PLAY_PAUSE,
        PLAY_COUNTING_PLAY_BY_PAUSE,
        PLAY_GAMEOVER
    }
    
    /// <summary>
    /// Static, so other scripts can read it without a reference to this component; its initializer
    /// runs once per type load, not on each scene load.
    /// </summary>
    public static UI_STATE UiState = UiManager.UI_STATE.READY_SPLASH;

    //게임 메인 카메라 (1번)
    public Camera MainCamera;

    //그 외 캔버스 카메라 (2번)
    public Camera CanvasCamera;

    /// <summary>
    /// Set true only in OnShopButton; nothing in this class clears it, so it is false again only on
    /// a fresh instance, as after a scene reload.
    /// </summary>
    public bool IsOnShop = false;

    //플레이중 캔버스(1번)
    public Canvas CanvasPlay;

    public RectTransform PanelReady; // 1번
    public RectTransform PanelGameOver; // 2번
    public RectTransform PanelPlay;

    public RectTransform PanelSetting;
    public RectTransform PanelGameCenter;
    public RectTransform PanelPause;
    public RectTransform PanelBonusStage;
    public RectTransform PanelBonusResult;
    public RectTransform PanelShop;
    public GameObject ShopLight1;
    public GameObject ShopLight2;

    public GameObject BGMManger;

    public Transform ShopController;
    // 결과창
    public Text GameOverTotalCoinValueText;
   
    public GameObject Stage;
    public GameObject PlayCamera;
    public GameObject ShopCamera;

    public Button LeftButton;
    public Button RightButton;

    public Sprite SpriteLeft;
    public Sprite SpriteRight;
    public Sprite SpriteMove;
    public Sprite SpriteTurn;

    // 설정창 - 조작방식 토글
    [Header("설정 - 조작방식 토글")]
    [Space(10f)]
    public Button KeyTypeToDirectionButton;
    public Button KeyTypeToTurnButton;

    public Button BGMButton;
    public Button SfxButton;

    /// <summary>
    /// Lets only the first OnHomeButton call reload the scene; the reloaded scene gets a new
    /// instance with the flag false again.
    /// </summary>
    private bool isAlreadyGoingHome = false;

	public GameObject GameCenterManager;
    
    // 버튼 Hit사운드
    AudioSource AudioPlayer;

	void Start () {

        AudioPlayer = GetComponent<AudioSource>();		

		MainCamera.gameObject.SetActive(true);
		CanvasCamera.gameObject.SetActive(false);

		PanelReady.gameObject.SetActive(true);
		PanelPlay.gameObject.SetActive(false);
		PanelGameOver.gameObject.SetActive(false);

        ShopLight1.SetActive(false);
        ShopLight2.SetActive(false);

        // Direction mode gives both buttons arrow sprites at 100x108; turn mode gives left a turn
        // sprite at 116x140 and right a move sprite at 116x101, the same values the two toggle
        // handlers set.
        if (PlayData.GetKeyTypeIsDirection() == true)
        {
            LeftButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteLeft;
            LeftButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 108);

            RightButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteRight;
            RightButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 108);
        }
        else
        {
            LeftButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteTurn;
            LeftButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(116, 140); 

            RightButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteMove;
            RightButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(116, 101);
        }
	}

    //MainMenu에서 Start 버튼 눌렀을 때, 다른 컨테이너들 끄고
    public void OnPlayButton()
    {
        // PLAY_MAIN is the state in which the back-key poll pauses instead of quitting.
        UiState = UI_STATE.PLAY_MAIN;
    

		PanelReady.gameObject.SetActive(false);
		PanelPlay.gameObject.SetActive(true);
		PanelGameOver.gameObject.SetActive(false);
    }

    // 보너스 스테이지 시작
    public void OnStartBonus()
    {



		PanelReady.gameObject.SetActive(false);
		PanelPlay.gameObject.SetActive(false);
		PanelGameOver.gameObject.SetActive(false);

        // 보너스 스테이지 시작 등장
        PanelBonusStage.gameObject.SetActive(true);

        // The bonus stage, like the shop, is drawn with the canvas camera while the main camera is
        // off.
        MainCamera.gameObject.SetActive(false);
        CanvasCamera.gameObject.SetActive(true);
        PanelBonusStage.gameObject.SetActive(true);

        PanelShop.gameObject.SetActive(false);

        
    }

    /// <summary>
    /// Returns to the game-over panel with the main camera, not to the ready panel.
    /// </summary>
    public void OnCloseBonus()
    {
       PanelReady.gameObject.SetActive(false);
		PanelPlay.gameObject.SetActive(false);
		PanelGameOver.gameObject.SetActive(true);

        MainCamera.gameObject.SetActive(true);
		CanvasCamera.gameObject.SetActive(false);        
        PanelBonusStage.gameObject.SetActive(false);
    }

    
    public void OnShopButton()
    {
        
   

        MainCamera.gameObject.SetActive(false);
        CanvasCamera.gameObject.SetActive(true);
        PanelBonusStage.gameObject.SetActive(false);


        PanelShop.gameObject.SetActive(true);



		PanelReady.gameObject.SetActive(false);
		PanelPlay.gameObject.SetActive(false);
		PanelGameOver.gameObject.SetActive(false);

        ShopLight1.SetActive(true);
        ShopLight2.SetActive(true);



        IsOnShop = true;

        ShopController.gameObject.SetActive(true);
        // SendMessage invokes BeginRotate on the components of that object; with default options,
        // Unity logs an error if no component has that method.
        ShopController.SendMessage("BeginRotate");

        UiState = UI_STATE.READY_SHOP;
    }

    public void OnExitShopButton()
    {
        // 상점 탈출
        Application.LoadLevel(Application.loadedLevel);
    }

    public void OnHomeButton()
    {
		if (isAlreadyGoingHome == true)
		{
			return;
		}
        else
		{
			isAlreadyGoingHome = true;
		}
		
		Application.LoadLevel(Application.loadedLevel);
    }

    public void OnSettingButton()
    {
        // Only the button that switches to the other mode is shown; for example, in direction mode
        // just the "to turn" button is visible.
        if (PlayData.GetKeyTypeIsDirection () == true)
        {
            KeyTypeToDirectionButton.gameObject.SetActive(false);
            KeyTypeToTurnButton.gameObject.SetActive(true);
        }
        else
        {
            KeyTypeToDirectionButton.gameObject.SetActive(true);
            KeyTypeToTurnButton.gameObject.SetActive(false);
        }

        PanelSetting.gameObject.SetActive(true);

        // Recolored each time the panel opens, so the buttons match the stored BGM and SFX flags:
        // white when on, gray when off.
        SetButtonVisual(BGMButton, PlayData.GetIsBGMOn());
        SetButtonVisual(SfxButton, PlayData.GetIsSfxOn());

        UiState = UI_STATE.READY_SETTING;
    }

    public void OnCloseSettingButton()
    {
        PanelSetting.gameObject.SetActive(false);
        UiState = UI_STATE.READY_MAIN;
    }

    public void OnGameCenterButton()
    {
        PanelGameCenter.gameObject.SetActive(true);
        // Connect is sent only when the flag is set, and the flag is cleared first, so later opens
        // skip connecting unless it is set again.
        if (PlayData.IsTriedConnectedGameCenter() == true) {
            PlayData.SetIsTriedGameCenter(false);
            GameCenterManager.SendMessage("Connect");
        }
        UiState = UI_STATE.READY_GAMECENTER;
    }

    public void OnCloseGameCenterButton()
    {
        PanelGameCenter.gameObject.SetActive(false);
        UiState = UI_STATE.READY_MAIN;
    }

    /// <summary>
    /// The IAP panel comes in as an argument from the button event, not from a field, and the
    /// matching close handler takes it the same way.
    /// </summary>
    public void OnIAPButton(RectTransform PanelIAP)
    {
        PanelIAP.gameObject.SetActive(true);
        UiState = UI_STATE.READY_IAP;
    }

    public void OnCloesIAPButton(RectTransform PanelIAP)
    {
        PanelIAP.gameObject.SetActive(false);
        UiState = UI_STATE.READY_MAIN;
    }

    /// <summary>
    /// UiState is not changed here.
    /// </summary>
    public void OnPlayerDie()
    {
        PanelReady.gameObject.SetActive(false);
		PanelPlay.gameObject.SetActive(false);
		PanelGameOver.gameObject.SetActive(true);

        PanelGameOver.gameObject.SetActive(true);
    }

    //조작 방식 direction으로 바꿨어요... 
    public void OnSetKeyTypeToDirection()
    {
        KeyTypeToDirectionButton.gameObject.SetActive(false);
        KeyTypeToTurnButton.gameObject.SetActive(true);

        // The choice is stored before the buttons are restyled, so Start and OnSettingButton read
        // the new mode later.
        PlayData.SetKeyTypeIsDirection (true);

        LeftButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteLeft;
        LeftButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 108);

        RightButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteRight;
        RightButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 108);
    }

    //조작 방식 turn으로 바꿨어요...
    public void OnSetKeyTypeToTurn()
    {
        KeyTypeToTurnButton.gameObject.SetActive(false);
        KeyTypeToDirectionButton.gameObject.SetActive(true);

        PlayData.SetKeyTypeIsDirection (false);

        LeftButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteTurn;
        LeftButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(116, 140);

        RightButton.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = SpriteMove;
        RightButton.transform.FindChild("Image").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(116, 101);
    }

    /// <summary>
    /// The target starts at 0.7, grows to 1.1 in 0.1 s and settles to 1 in another 0.1 s; for an
    /// object named PanelGameOver, SetStatus is then sent to the object named BonusItem.
    /// </summary>
    public static void ShowPopupAni(GameObject target)
    {
        target.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        target.SetActive(true);
        
        target.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(() =>
        {
            target.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
            if(target.name.Equals("PanelGameOver")){
            
                    GameObject.Find("BonusItem").SendMessage("SetStatus");
            }                  
        });
    }

    /// <summary>
    /// Pops to 1.3 and back to 1 in 0.05 s each, 0.1 s in total.
    /// </summary>
    public static void IncreasCountEfx(GameObject target)
    {
        target.transform.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.05f).OnComplete(() =>
        {
            target.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
        });
    }

    /// <summary>
    /// The same pop with chosen sizes; for example, DefaultSize 1 and MaxSize 1.5 grows to 1.5 and
    /// returns to 1.
    /// </summary>
    public static void IncreasCountEfx(GameObject target, float DefaultSize, float MaxSize)
    {
        target.transform.DOScale(new Vector3(MaxSize, MaxSize, MaxSize), 0.05f).OnComplete(() =>
        {
            target.transform.DOScale(new Vector3(DefaultSize, DefaultSize, DefaultSize), 0.05f);
        });
    }

    public static void IncreasCountEfxSmall(GameObject target)
    {
        target.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.05f).OnComplete(() =>
        {
            target.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
        });
    }

	/// <summary>
	/// Tells Stage to SetAutoMove and flips PlayData.isPause; it does not touch timeScale,
	/// PanelPause or UiState.
	/// </summary>
	public void PauseToggle () {

        Stage.SendMessage("SetAutoMove");

        PlayData.isPause = !PlayData.isPause;
	}


	public void SetPause(bool _isPause)
	{
		// Pausing shows PanelPause, stops scaled time and sets both the game state and the UI
		// state to their pause values.
		if(_isPause == true)
		{
			PanelPause.gameObject.SetActive(true);
			Time.timeScale = 0f;			
			mStage.GameState = mStage.GameStates.PAUSE;
			UiState = UI_STATE.PLAY_PAUSE;
		}
		else
		{
			// Time runs again; SetGameModePlay changes only the game and UI state values.
			Time.timeScale = 1f;
			SetGameModePlay();
		}
	}

	/// <summary>
	/// Unity passes true when the app goes to the background. In that case the state is PLAY, so
	/// the game pauses. On return, Unity passes false, but the state is now PAUSE, so nothing runs
	/// and the game stays paused until the player resumes.
	/// </summary>
	private void OnApplicationPause(bool p)
	{
		if(mStage.GameState == mStage.GameStates.PLAY)
		{
			SetPause(p);
			
		}
	}

	private void SetGameModePlay()
	{
		mStage.GameState = mStage.GameStates.PLAY;
		UiState = UI_STATE.PLAY_MAIN;
	}

    /// <summary>
    /// Flips the stored SFX flag and recolors the button passed in from the UI event.
    /// </summary>
    public void OnSfxButton(Button target)
    {
        if(PlayData.GetIsSfxOn() == true)
        {
            PlayData.SetIsSfxOn(false);
            SetButtonVisual(target, false);
        }
        else
        {
            PlayData.SetIsSfxOn(true);
            SetButtonVisual(target, true);
        }
    }

    /// <summary>
    /// The music object is told by SendMessage to stop or start playing. The stored flag and the
    /// button color change along with it.
    /// </summary>
    public void OnBgmButton(Button target)
    {
        if(PlayData.GetIsBGMOn() == true)
        {
			print ("TRUE");

            BGMManger.SendMessage("StopBGM");

            PlayData.SetIsBGMOn(false);
            SetButtonVisual(target, false);
        }
        else
        {
			print ("FALSE");

            PlayData.SetIsBGMOn(true);
            BGMManger.SendMessage("PlayBGM");
            SetButtonVisual(target, true);
        }
    }

    private void SetButtonVisual(Button target, bool isEnable)
    {
        // ColorBlock is a struct, so the copy is edited and then assigned back; edits to the copy
        // alone would not reach the button.
        ColorBlock colorBlock = target.colors;
        if(isEnable == true)
        {
            colorBlock.normalColor = Color.white;
            colorBlock.highlightedColor = Color.white;
        }
        else
        {
            colorBlock.normalColor = Color.gray;
            colorBlock.highlightedColor = Color.gray;
        }
        target.colors = colorBlock;
    }

    /// <summary>
    /// The target is deactivated at once; no tween runs.
    /// </summary>
    public void HidePopupWithAni(RectTransform target)
    {
        target.gameObject.SetActive(false);
    }

    public void OnTouchDown(GameObject target)
    {
        // Shrinks to 0.7 and back to 1 in 0.1 s each.
        target.transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.1f).OnComplete(() =>
        {
            target.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
        });
    }

    public void OnButtonSound()
    {

        // The click sound plays only while the SFX setting is on.
        if (PlayData.GetIsSfxOn() == true)
        {
            AudioPlayer.Play();
        }
    }

	private void OnBackButton()
	{

		// This is polled every 0.1 s, so a held Escape key fires on each poll. After
		// SetPause(true), UiState becomes PLAY_PAUSE, so later polls do nothing. Other states
		// ignore the key.
		if(Input.GetKey(KeyCode.Escape))
		{
			print (UiState);
			if(UiState == UI_STATE.READY_MAIN)
			{
				Application.Quit();
			}
			else if(UiState == UI_STATE.PLAY_MAIN)
			{
				if(mStage.GameState == mStage.GameStates.PLAY)
				{
					SetPause(true);
				}
			}
			return;
		}
	}

	private void OnEnable()
	{
		// The poll first runs after 0.1 s and then repeats every 0.1 s; OnDisable cancels it, so
		// it runs only while the component is enabled.
		InvokeRepeating("OnBackButton", 0.1f, 0.1f);
	}
	
	private void OnDisable()
	{
		CancelInvoke("OnBackButton");
	}
}
