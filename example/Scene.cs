/*
 * Lays out the whole game scene in code when Build runs. Small helpers make named objects under a
 * parent, as well as labels, popups and buttons. Levels turns each path string into a row of tiles
 * 32 units apart. Build creates the managers, player, cameras, shop and UI panels, then fills the
 * scripts' public fields with those objects. The static ui field is set early in Build because
 * MakeButton wires every button to it, and every button is made after that point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as the Unity editor would lay it out: every object, script and
/// reference the scripts' public fields need, with each button wired to its handlers. The art is
/// blank placeholders.
/// </summary>
public static class Scene
{
	// The paths of the levels, one letter a step after the first tile: L heads left (-x), R right (+z).
	static readonly string[] SeaPaths = { "LLRRRLLRRRRLLLRRL", "RRLLLRRLLLLRRRLLR", "LRRLLLRRLRRRLLRRL" };
	/// <summary>
	/// Every path here has 17 letters, which gives 18 tiles a level, numbered 0 to 17.
	/// </summary>
	static readonly string[] SandPaths = { "RRRLLRRRLLLRRLLLR", "LLLRRLLLRRRLLRRRL", "RLLRRRLLRLLLRRLLR" };
	// The tile of each level that carries a coin.
	const int CoinTile = 9;

	/// <summary>
	/// This is assigned in Build before the first MakeButton call. MakeButton binds OnButtonSound
	/// from it when the listener is added, so it must already hold the UiManager.
	/// </summary>
	static UiManager ui;

	/// <summary>
	/// SetParent with worldPositionStays false keeps the new object's local transform, so positions
	/// set afterwards are relative to the parent. The active flag is applied after parenting, and
	/// an active child under an inactive parent still stays hidden.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	static RectTransform Rect(GameObject go) { return (RectTransform)go.transform; }

	static Text Label(string name, GameObject parent, string text = "")
	{
		Text label = Make(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Each label's text is its own name, so the letters B, O, N, U and S show themselves.
	/// </summary>
	static GameObject[] Labels(GameObject parent, params string[] names)
	{
		var objects = new List<GameObject>();
		foreach (string name in names)
			objects.Add(Label(name, parent, name).gameObject);
		return objects.ToArray();
	}

	/// <summary>A button that squashes and clicks when touched, then runs its handlers.</summary>
	static Button MakeButton(string name, GameObject parent, params UnityAction[] onClick)
	{
		// The listener order is the touch squash, then the click sound, then the given handlers in
		// argument order.
		Button button = Make(name, parent).AddComponent<Button>();
		// The lambda captures this button, so the touch effect is applied to the button's own
		// object.
		button.onClick.AddListener(() => ui.OnTouchDown(button.gameObject));
		button.onClick.AddListener(ui.OnButtonSound);
		foreach (UnityAction action in onClick)
			button.onClick.AddListener(action);
		return button;
	}

	/// <summary>
	/// The popup starts inactive, with a Title label and, when withGold is set, a Gold label.
	/// </summary>
	static GameObject Popup(string name, GameObject parent, bool withGold)
	{
		GameObject popup = Make(name, parent, false);
		Label("Title", popup);
		if (withGold)
			Label("Gold", popup);
		return popup;
	}

	static mStage.cLevelSources Levels(mStage.BgType type, string[] paths, GameObject parent)
	{
		// The source gets one level object for each path, and each level starts inactive.
		var source = new mStage.cLevelSources { BackgroundType = type, Levels = new GameObject[paths.Length] };
		for (int i = 0; i < paths.Length; i++)
		{
			GameObject level = Make("Level_" + type + "_" + i, parent, false);
			GameObject tiles = Make("Tiles", level);
			// There is one more tile than letters. Tile 0 sits at the origin and each letter
			// places the next tile. For "LLR…" the first tiles lie at (0,0,0), (-32,0,0),
			// (-64,0,0) and (-64,0,32).
			var tileObjects = new GameObject[paths[i].Length + 1];
			Vector3 at = new Vector3(0, 0, 0);
			for (int k = 0; k < tileObjects.Length; k++)
			{
				if (k > 0)
					at += paths[i][k - 1] == 'L' ? new Vector3(-32, 0, 0) : new Vector3(0, 0, 32);
				tileObjects[k] = Make("Tile", tiles);
				tileObjects[k].transform.localPosition = at;
				mTile tile = tileObjects[k].AddComponent<mTile>();
				// Only tile 9 of each level gets a Coin child; with 17-letter paths, tiles 0 to 17
				// exist, so it is always present.
				if (k == CoinTile)
					tile.Coin = Make("Coin", tileObjects[k]);
			}
			// The Tiles array keeps path order, so index k is the tile reached after k letters.
			level.AddComponent<mLevel>().Tiles = tileObjects;
			source.Levels[i] = level;
		}
		return source;
	}

	public static void Build()
	{
		Make("Localization").AddComponent<mLocalization>().gameObject.AddComponent<mLocal>();
		mSplash splash = Make("Splash").AddComponent<mSplash>();
		GameObject stageObject = Make("Stage");
		mStage stage = stageObject.AddComponent<mStage>();
		// The stage's own AudioSource carries the clip named Coin.
		stageObject.AddComponent<AudioSource>().clip = new AudioClip { name = "Coin" };
		GameObject levels = Make("Levels", stageObject);
		// Each background type gets three prebuilt level objects, while the design asks for two
		// sea levels followed by three sand levels.
		stage.LevelPrefabs = new List<mStage.cLevelSources> { Levels(mStage.BgType.SEA, SeaPaths, levels), Levels(mStage.BgType.SAND, SandPaths, levels) };
		stage.LevelDesign = new List<mStage.cLevelDesign> {
			new mStage.cLevelDesign { BackgroundType = mStage.BgType.SEA, Count = 2 },
			new mStage.cLevelDesign { BackgroundType = mStage.BgType.SAND, Count = 3 } };

		GameObject playerObject = Make("Player");
		mPlayer player = playerObject.AddComponent<mPlayer>();
		player.Stage = stageObject;
		CharacterData playerData = playerObject.AddComponent<CharacterData>();
		playerData.title = "Chick";
		mMeshToggle body = playerObject.AddComponent<mMeshToggle>();
		body.DefaultBody = Make("DefaultBody", playerObject);
		// DefaultBody starts shown and ToggleBody starts hidden.
		body.ToggleBody = Make("ToggleBody", playerObject, false);
		GameObject flag = Make("FlagBest");
		Make("Grave", flag, false);
		Make("BestFlag", flag, false);
		Make("LandingEfx", flag).AddComponent<ParticleSystem>();
		GameObject bonusObjects = Make("BonusObjects");
		var letters = new List<GameObject>();
		foreach (string letter in new[] { "B", "O", "N", "U", "S" })
			letters.Add(Make("Letter_" + letter, bonusObjects, false));

		// Because Prefabs is inactive, its children stay out of the active-object searches of Tap
		// and Show. Host looks for plates under the name TurnPlate(Clone).
		GameObject prefabs = Make("Prefabs", null, false);
		splash.Plates = new[] { Make("BasicPlate", prefabs), Make("TurnPlate", prefabs) };
		GameObject friendPrefab = Make("Friend", prefabs);
		// Below the path, so a friend no tile has placed yet stands on no tile.
		friendPrefab.transform.localPosition = new Vector3(0, -100, 0);
		// The Thumb sprite is named FriendThumb, which is how Show reports a friend's picture.
		Make("Thumb", friendPrefab).AddComponent<SpriteRenderer>().sprite = new Sprite { name = "FriendThumb" };
		GameObject friendList = Make("FriendList");

		GameObject mainCamera = Make("Main Camera");
		// The MainCamera tag is what Unity's Camera.main looks up.
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<mCameraShake>();
		Camera canvasCamera = Make("CanvasCamera").AddComponent<Camera>();
		// ShopCamera is a child of CanvasCamera, so it moves with it.
		GameObject shopCamera = Make("ShopCamera", canvasCamera.gameObject);
		shopCamera.AddComponent<Camera>();
		GameObject shopController = Make("ShopController", null, false);
		var characters = new List<GameObject>();
		// Each tuple holds the title, reqBestStep and reqTotalStep. Chick needs nothing, which
		// matches PlayData's default store of id 0 being owned.
		foreach (var chr in new[] { ("Chick", 0, 0), ("Duck", 50, 0), ("Penguin", 0, 300), ("Owl", 100, 1000) })
		{
			CharacterData data = Make("Chr_" + chr.Item1, shopController).AddComponent<CharacterData>();
			// Ids come from the list count, so they run 0 to 3 and equal each character's index in
			// the prefab array, which ScrollRectSnap indexes by character id.
			data.id = characters.Count;
			data.title = chr.Item1;
			data.reqBestStep = chr.Item2;
			data.reqTotalStep = chr.Item3;
			characters.Add(data.gameObject);
		}
		shopController.AddComponent<ScrollRectSnap>().prefab = characters.ToArray();

		GameObject popupManager = Make("PopupManager");
		popupManager.AddComponent<mPopupManager>();
		GameObject gameCenter = Make("GameCenterManager");
		gameCenter.AddComponent<mGameService>();
		GameObject bgm = Make("BGMManager");
		bgm.AddComponent<AudioSource>().clip = new AudioClip { name = "BGM" };
		bgm.AddComponent<mBGM>();
		GameObject uiObject = Make("UiManager");
		// The UiManager is assigned here, before the first MakeButton below.
		ui = uiObject.AddComponent<UiManager>();
		uiObject.AddComponent<AudioSource>().clip = new AudioClip { name = "Click" };
		player.UiManagerObject = uiObject;
		GameObject facebookObject = Make("Facebook");
		mFacebook facebook = facebookObject.AddComponent<mFacebook>();
		splash.Stage = stage;
		splash.Facebook = facebookObject;

		GameObject canvas = Make("Canvas");
		ui.CanvasPlay = canvas.AddComponent<Canvas>();
		// Logs starts inactive, so the stage and Facebook log labels under it are hidden.
		GameObject logs = Make("Logs", canvas, false);
		stage.LogText = Label("StageLog", logs);
		facebook.LogText = Label("FacebookLog", logs);

		// Only PanelReady starts active; the other panels and the four popups begin hidden.
		GameObject ready = Make("PanelReady", canvas);
		GameObject play = Make("PanelPlay", canvas, false);
		GameObject gameOverPanel = Make("PanelGameOver", canvas, false);
		GameObject pause = Make("PanelPause", canvas, false);
		GameObject setting = Make("PanelSetting", canvas, false);
		GameObject gameCenterPanel = Make("PanelGameCenter", canvas, false);
		GameObject iap = Make("PanelIAP", canvas, false);
		GameObject shop = Make("PanelShop", canvas, false);
		GameObject bonusPanel = Make("PanelBonusStage", canvas, false);
		GameObject popupDaily = Popup("PopupDaily", canvas, true);
		GameObject popupNewChr = Popup("PopupNewChr", canvas, false);
		GameObject popupGift = Popup("PopupGift", canvas, true);
		GameObject popupFacebook = Popup("PopupFacebook", canvas, false);
		// The mGameOver component is created before the popup buttons, because two of them bind
		// its methods.
		mGameOver gameOver = gameOverPanel.AddComponent<mGameOver>();
		// The lambda captures popupDaily and takes its rect only when the button is clicked.
		MakeButton("DailyOKButton", popupDaily, () => ui.HidePopupWithAni(Rect(popupDaily)));
		MakeButton("NewChrOKButton", popupNewChr, gameOver.OnClickPopupNewChr);
		MakeButton("GiftOKButton", popupGift, gameOver.OnClickPopupRewardGift);
		MakeButton("FacebookOKButton", popupFacebook, () => ui.HidePopupWithAni(Rect(popupFacebook)));

		// After the touch and sound listeners, the UiManager's play handler runs before the
		// stage's.
		MakeButton("PlayButton", ready, ui.OnPlayButton, stage.OnPlayButton);
		MakeButton("SettingButton", ready, ui.OnSettingButton);
		MakeButton("GameCenterButton", ready, ui.OnGameCenterButton);
		MakeButton("IAPButton", ready, () => ui.OnIAPButton(Rect(iap)));
		MakeButton("ShopButton", ready, ui.OnShopButton);
		facebook.FacebookLoginButton = MakeButton("FacebookLoginButton", ready, facebook.OnPressFacebookButton);
		Text readyBest = Label("MenuBestText", ready);
		stage.TotalGoldTexts = new[] { Label("TotalGoldText", ready) };

		stage.StepText = Label("StepText", play);
		Text playBest = Label("PlayBestText", play);
		// Each arrow button keeps a reference in ui, and an Image child is added to it below.
		ui.LeftButton = MakeButton("LeftButton", play, stage.OnLeftButton);
		ui.RightButton = MakeButton("RightButton", play, stage.OnRightButton);
		Make("Image", ui.LeftButton.gameObject).AddComponent<Image>();
		Make("Image", ui.RightButton.gameObject).AddComponent<Image>();
		stage.ActionGauge = Make("ActionGauge", play).AddComponent<Slider>();
		stage.ActionGauge.maxValue = stage.ActionGauge.value = 5000;
		GameObject bonusInPlay = Make("BonusInPlay", play);
		// This mBonusItem has no BonusButton, so it only shows the collected letters.
		bonusInPlay.AddComponent<mBonusItem>().Letters = Labels(bonusInPlay, "B", "O", "N", "U", "S");
		MakeButton("AutoButton", play, ui.PauseToggle);

		GameObject scoreInfo = Make("ScoreInfo", gameOverPanel);
		// The stage and the game-over panel share the very same Text objects for the record and
		// the best.
		stage.RecordText = gameOver.ThisTimeRecordText = Label("GameOverRecordText", scoreInfo);
		stage.BestRecordText = gameOver.BestRecordText = Label("GameOverBestText", scoreInfo);
		stage.CurGoldTexts = new[] { Label("RunGoldText", scoreInfo) };
		// The best step is shown on both the ready panel and the play panel.
		stage.BestRecordTexts = new[] { readyBest, playBest };
		gameOver.ScoreInfo = scoreInfo;
		gameOver.BestTag = Label("BestTag", gameOverPanel, "BEST").gameObject;
		gameOver.GetFreeCoinButton = MakeButton("FreeCoinButton", gameOverPanel).gameObject;
		gameOver.GetFreeCoinButtonChild = Make("FreeCoinButtonChild", gameOverPanel);
		Button gift = MakeButton("GiftButton", gameOverPanel);
		// The gift handler is added after MakeButton returns, so it runs after the touch and
		// sound. It receives the button's own object.
		gift.onClick.AddListener(() => gameOver.OnGiftButton(gift.gameObject));
		mGiftButton giftButton = gift.gameObject.AddComponent<mGiftButton>();
		giftButton.Box = Make("GiftBox", gift.gameObject, false);
		giftButton.TimeText = Label("GiftTimeText", gift.gameObject);
		gameOver.GetGiftButton = gift.gameObject;
		gameOver.GetGiftButtonChild = Make("GiftButtonChild", gameOverPanel);
		GameObject bonusItemObject = Make("BonusItem", gameOverPanel);
		mBonusItem bonusItem = bonusItemObject.AddComponent<mBonusItem>();
		bonusItem.Letters = Labels(bonusItemObject, "B", "O", "N", "U", "S");
		// OnStartBonus runs before OnBonusButton, so the bonus stage is shown before OnBonusButton
		// resets the letters and sends StartBonusMode.
		bonusItem.BonusButton = MakeButton("BonusButton", gameOverPanel, ui.OnStartBonus, bonusItem.OnBonusButton);
		// The panel set here is the one that gets the mBonusStage component further down, so it
		// receives StartBonusMode.
		bonusItem.BonusStage = bonusPanel;
		gameOver.GetBonusButton = bonusItem.BonusButton.gameObject;
		gameOver.GetBonusButtonChild = Make("BonusButtonChild", gameOverPanel);
		gameOver.PlayButton = MakeButton("RetryButton", gameOverPanel, ui.OnHomeButton).gameObject;
		MakeButton("HomeButton", gameOverPanel, ui.OnHomeButton);
		Text coinValue = Label("CoinValueText", gameOverPanel);
		coinValue.gameObject.AddComponent<mCoinValueText>();
		gameOver.CoinValueText = coinValue.gameObject;
		ui.GameOverTotalCoinValueText = coinValue;
		// One PopupManager object is shared by the game-over panel, the stage and Facebook.
		gameOver.PopupManager = stage.PopupManager = facebook.PopupManager = popupManager;
		gameOver.PopupRewardGift = Rect(popupGift);
		// The same new-character popup serves both the game-over panel and the stage's attendance
		// reward.
		gameOver.PopupNewChr = stage.NewAttendanceCharacterPopup = Rect(popupNewChr);
		stage.DailyRewardPopup = Rect(popupDaily);
		// The shop controller's transform is shared by the game-over panel, the UiManager and the
		// stage.
		gameOver.ShopController = ui.ShopController = stage.ShopController = shopController.transform;

		// Resuming first clears the pause, then hides the pause panel with its animation.
		MakeButton("ResumeButton", pause, () => ui.SetPause(false), () => ui.HidePopupWithAni(Rect(pause)));

		ui.KeyTypeToDirectionButton = MakeButton("KeyTypeToDirectionButton", setting, ui.OnSetKeyTypeToDirection);
		ui.KeyTypeToTurnButton = MakeButton("KeyTypeToTurnButton", setting, ui.OnSetKeyTypeToTurn);
		ui.BGMButton = MakeButton("BGMButton", setting);
		// The handler is added after the field is assigned and passes the button itself, so
		// OnBgmButton gets the button that was clicked.
		ui.BGMButton.onClick.AddListener(() => ui.OnBgmButton(ui.BGMButton));
		ui.SfxButton = MakeButton("SfxButton", setting);
		ui.SfxButton.onClick.AddListener(() => ui.OnSfxButton(ui.SfxButton));
		facebook.SettingFBLogoutButton = MakeButton("LogoutButton", setting);
		// As with the BGM button, the logout handler receives the logout button's own object.
		facebook.SettingFBLogoutButton.onClick.AddListener(() => facebook.OnPressFacebookLogoutButton(facebook.SettingFBLogoutButton.gameObject));
		MakeButton("CloseSettingButton", setting, ui.OnCloseSettingButton);

		MakeButton("CloseGameCenterButton", gameCenterPanel, ui.OnCloseGameCenterButton);

		mIAP_ProductButton product = MakeButton("ProductButton", iap).gameObject.AddComponent<mIAP_ProductButton>();
		product.TitleText = Label("ProductTitle", product.gameObject);
		product.PriceText = Label("ProductPrice", product.gameObject);
		product.CurrencyText = Label("ProductCurrency", product.gameObject);
		// The store's product, as the IAP plugin hands it to the button.
		product.SetInfo(new[] { "100 Gold (pack)", "$0.99" });
		MakeButton("CloseIAPButton", iap, () => ui.OnCloesIAPButton(Rect(iap)));

		MakeButton("ExitShopButton", shop, ui.OnExitShopButton);
		GameObject sign = Make("ShopSign", shop);
		// The shop sign holds three child signs that mChildToggle switches between.
		sign.AddComponent<mChildToggle>().Childs = new[] { Make("Sign1", sign), Make("Sign2", sign), Make("Sign3", sign) };

		mBonusStage bonusStage = bonusPanel.AddComponent<mBonusStage>();
		// The bonus panel's AudioSource carries the ChestOpen clip.
		bonusPanel.AddComponent<AudioSource>().clip = new AudioClip { name = "ChestOpen" };
		bonusStage.UiManagerObject = uiObject;
		bonusStage.ParticleTargetCamera = canvasCamera;
		bonusStage.CoinParticle = Make("CoinParticle", bonusPanel).AddComponent<ParticleSystem>();
		bonusStage.OpenParticle = Make("OpenParticle", bonusPanel).AddComponent<ParticleSystem>();
		bonusStage.Player = playerObject;
		bonusStage.PlayerContainer = Make("PlayerContainer", bonusPanel);
		bonusStage.BonusBox = Make("BonusBox", bonusPanel);
		bonusStage.BonusBoxDefault = Make("BonusBoxDefault", bonusStage.BonusBox);
		// The open box starts hidden and the closed one starts shown.
		bonusStage.BonusBoxOpen = Make("BonusBoxOpen", bonusStage.BonusBox, false);
		bonusStage.CoinObject = Make("BonusCoin", bonusPanel);
		bonusStage.CoinValueText = Label("BonusCoinValueText", bonusPanel);
		// The reward popup is an inactive child of the bonus panel, and ui.PanelBonusResult points
		// to it.
		GameObject bonusPopup = Make("PopupBonusReward", bonusPanel, false);
		bonusStage.BonusPopup = bonusPopup;
		// OK hides the reward popup first, then runs OnCloseBonus.
		MakeButton("BonusOKButton", bonusPopup, () => ui.HidePopupWithAni(Rect(bonusPopup)), ui.OnCloseBonus);

		// MainCamera is read from the camera made above, while CanvasCamera reuses the stored
		// component.
		ui.MainCamera = mainCamera.GetComponent<Camera>();
		ui.CanvasCamera = canvasCamera;
		ui.PanelReady = Rect(ready);
		ui.PanelPlay = Rect(play);
		ui.PanelGameOver = Rect(gameOverPanel);
		ui.PanelSetting = Rect(setting);
		ui.PanelGameCenter = Rect(gameCenterPanel);
		ui.PanelPause = Rect(pause);
		ui.PanelBonusStage = Rect(bonusPanel);
		ui.PanelBonusResult = Rect(bonusPopup);
		ui.PanelShop = Rect(shop);
		ui.ShopLight1 = Make("ShopLight1");
		ui.ShopLight2 = Make("ShopLight2");
		ui.BGMManger = bgm;
		ui.Stage = stageObject;
		ui.PlayCamera = mainCamera;
		ui.ShopCamera = shopCamera;
		ui.SpriteLeft = new Sprite { name = "Left" };
		ui.SpriteRight = new Sprite { name = "Right" };
		ui.SpriteMove = new Sprite { name = "Move" };
		ui.SpriteTurn = new Sprite { name = "Turn" };
		ui.GameCenterManager = gameCenter;

		// The stage's player, flag, bonus letters and in-play bonus display are linked last. The
		// play-button listeners bound earlier only call into them when clicked.
		stage.Player = playerObject;
		stage.FlagBest = flag;
		stage.BonusObject = letters.ToArray();
		stage.BonusInPlayObj = bonusInPlay;
		facebook.Stage = stageObject;
		facebook.PanelFacebookReward = popupFacebook;
		// Facebook gets the hidden friend template from Prefabs and FriendList as the parent for
		// friend objects.
		facebook.FriendPrefab = friendPrefab;
		facebook.FriendObjectList = friendList;
	}
}
