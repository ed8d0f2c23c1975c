/*
 * Opens each menu on the launch screen by tapping its button, then checks the UI state, the
 * panels, cameras and lights that appear, and what closing does. Leaving the shop reloads the
 * scene, so several tests pass through the shop to prove that a setting was saved and not just
 * set. The last test samples scales and toggles at fixed waits to check the timing of signs,
 * button presses and popups.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Finds a key button's Image child even while the button is hidden, so the key scheme can be
	/// checked outside play.
	/// </summary>
	static Image ButtonImage(string button) { return Game.Any(button).transform.FindChild("Image").GetComponent<Image>(); }

	[Fact]
	public void Shop_OpensWithItsCameraAndLightsAndTurnsTheCharacter_ExitReloads()
	{
		Game.Launch();
		Game.Do("tap DailyOKButton", "tap ShopButton");
		Assert.Equal(UiManager.UI_STATE.READY_SHOP, UiManager.UiState);
		// The shop replaces Main Camera with its own camera and adds two lights.
		Assert.Null(Game.Find("Main Camera"));
		Assert.NotNull(Game.Find("CanvasCamera"));
		Assert.NotNull(Game.Find("PanelShop"));
		Assert.NotNull(Game.Find("ShopLight1"));
		Assert.NotNull(Game.Find("ShopLight2"));
		Game.Do("wait 1");
		// After one second the shop character faces about 90 degrees around y; the range allows
		// ten degrees either way.
		Assert.InRange(Game.Find("Chr_Chick").transform.localRotation.eulerAngles.y, 80, 100);
		int loads = Engine.SceneLoads;
		Game.Do("tap ExitShopButton", "wait 2");
		// Leaving the shop reloads the scene exactly once.
		Assert.Equal(loads + 1, Engine.SceneLoads);
		Assert.NotNull(Game.Find("PanelReady"));
		Assert.Equal(UiManager.UI_STATE.READY_MAIN, UiManager.UiState);
	}

	[Fact]
	public void Settings_KeySchemeMusicAndSoundAreSwitchedAndKept()
	{
		// Sound effects are saved off before launch, so the SFX button starts gray and taps log no
		// UiManager sound.
		Game.Launch(() => PlayData.SetIsSfxOn(false));
		Game.Do("tap DailyOKButton", "tap SettingButton");
		Assert.Equal(UiManager.UI_STATE.READY_SETTING, UiManager.UiState);
		Assert.Null(Game.Find("KeyTypeToTurnButton"));
		Assert.Equal(Color.white, Game.Find("BGMButton").GetComponent<Button>().colors.normalColor);
		Assert.Equal(Color.gray, Game.Find("SfxButton").GetComponent<Button>().colors.normalColor);
		Assert.DoesNotContain("(sound) UiManager", Game.Log.ToString());

		Game.Do("tap KeyTypeToDirectionButton", "tap BGMButton", "tap SfxButton");
		Assert.Equal("Left", ButtonImage("LeftButton").sprite.name);
		Assert.Equal(new Vector2(100, 108), ((RectTransform)ButtonImage("RightButton").transform).sizeDelta);
		Assert.Contains("(sound) BGMManager stops", Game.Log.ToString());
		Assert.False(Game.Find("BGMManager").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(Color.gray, Game.Find("BGMButton").GetComponent<Button>().colors.normalColor);
		Game.Do("tap CloseSettingButton");
		// Turning effects back on makes the close tap the first to log a UiManager sound.
		Assert.Contains("(sound) UiManager", Game.Log.ToString());
		Assert.Equal(UiManager.UI_STATE.READY_MAIN, UiManager.UiState);
		Assert.Null(Game.Find("PanelSetting"));

		// The shop round trip reloads the scene, so the direction keys and the stopped music must
		// have been saved.
		Game.Do("tap ShopButton", "tap ExitShopButton", "wait 2");
		Assert.Equal("Right", ButtonImage("RightButton").sprite.name);
		Assert.False(Game.Find("BGMManager").GetComponent<AudioSource>().isPlaying);
		// Switching back to turn keys and music on restores the sprite, the playing music and the
		// saved flag.
		Game.Do("tap SettingButton", "tap KeyTypeToTurnButton", "tap BGMButton");
		Assert.Equal("Turn", ButtonImage("LeftButton").sprite.name);
		Assert.True(Game.Find("BGMManager").GetComponent<AudioSource>().isPlaying);
		Assert.False(PlayData.GetKeyTypeIsDirection());
	}

	[Fact]
	public void GameCenter_EachOpeningAfterAFailedConnectRetriesIt()
	{
		Game.Launch();
		// Launch has already tried to connect once, and that attempt's failure is in the log.
		Assert.True(PlayData.IsTriedConnectedGameCenter());
		Game.Do("tap DailyOKButton", "tap GameCenterButton");
		Assert.Equal(UiManager.UI_STATE.READY_GAMECENTER, UiManager.UiState);
		// Opening the panel retries, so the failure now appears twice: once from launch and once
		// from opening.
		Assert.Equal(2, Game.Log.ToString().Split("sign-in: not signed in").Length - 1);
		Game.Do("tap CloseGameCenterButton");
		Assert.Equal(UiManager.UI_STATE.READY_MAIN, UiManager.UiState);
		Assert.Null(Game.Find("PanelGameCenter"));

		// With the tried flag cleared, reopening must leave the count of sign-in failures at two.
		PlayData.SetIsTriedGameCenter(false);
		Game.Do("tap GameCenterButton");
		Assert.Equal(2, Game.Log.ToString().Split("sign-in: not signed in").Length - 1);
	}

	[Fact]
	public void IAP_OpensAndCloses_TheProductShowsItsTitlesFirstWordAndPrice()
	{
		Game.Launch();
		Game.Do("tap DailyOKButton", "tap IAPButton");
		Assert.Equal(UiManager.UI_STATE.READY_IAP, UiManager.UiState);
		// The product title is cut to its first word, 100 here, and shown next to its price.
		Assert.Equal("100", Game.Text("ProductTitle"));
		Assert.Equal("$0.99", Game.Text("ProductPrice"));
		Game.Do("tap CloseIAPButton");
		Assert.Null(Game.Find("PanelIAP"));
		Assert.Equal(UiManager.UI_STATE.READY_MAIN, UiManager.UiState);
	}

	[Fact]
	public void Looks_TogglesCycle_ButtonsSquash_PopupsPopAndHide()
	{
		Game.Launch();
		// Only one sign is shown at a time: the first at 0.55 seconds, the third a second later.
		Game.Do("tap ShopButton", "wait 0.55");
		Assert.Equal(new[] { true, false, false }, new[] { Game.Find("Sign1") != null, Game.Find("Sign2") != null, Game.Find("Sign3") != null });
		Game.Do("wait 1");
		Assert.Equal(new[] { false, false, true }, new[] { Game.Find("Sign1") != null, Game.Find("Sign2") != null, Game.Find("Sign3") != null });
		// The body toggle flips within 0.4 seconds, and the toggled and default bodies are never
		// shown together.
		bool toggled = Game.Find("ToggleBody") != null;
		Game.Do("wait 0.4");
		Assert.NotEqual(toggled, Game.Find("ToggleBody") != null);
		Assert.NotEqual(Game.Find("ToggleBody") != null, Game.Find("DefaultBody") != null);

		Game.Launch();
		// The daily popup is at full scale by the end of Launch's two-second wait.
		Assert.Equal(new Vector3(1, 1, 1), Game.Find("PopupDaily").transform.localScale);
		Game.Do("tap SettingButton", "wait 0.1");
		// A tapped button squashes to about 0.7 and is back at 1 within a quarter second.
		Assert.InRange(Game.Find("SettingButton").transform.localScale.x, 0.69f, 0.71f);
		Game.Do("wait 0.15");
		Assert.Equal(1, Game.Find("SettingButton").transform.localScale.x);
		// ShowPopupAni starts a popup at 0.7 scale and overshoots past 1 within 0.1 seconds, even
		// with the daily popup still open.
		UiManager.ShowPopupAni(Game.Any("PopupNewChr"));
		Assert.Equal(0.7f, Game.Find("PopupNewChr").transform.localScale.x);
		Game.Do("wait 0.1");
		Assert.InRange(Game.Find("PopupNewChr").transform.localScale.x, 1.05f, 1.1f);
		Game.Do("tap DailyOKButton");
		Assert.Null(Game.Find("PopupDaily"));
	}
}
