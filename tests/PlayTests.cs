/*
 * Plays whole runs through Game's commands to check the core rules. These cover launch language
 * and stage build, the daily and attendance rewards, and the action gauge draining against time.
 * Both key schemes are walked, along with death and its record keeping, the home reload, the pause
 * paths and autoplay. Launch's hook sets saved values or Application fields before the scene
 * loads. Application.systemLanguage is not reset by Launch, so tests that change it set it back to
 * English.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests
{
	[Fact]
	public void Launch_PicksTheLanguageBuildsTheStageAndGivesTheDailyReward()
	{
		// The language is read during launch, so Korean set in the hook gives the Korean daily
		// title; it is put back to English right away.
		Game.Launch(() => Application.systemLanguage = SystemLanguage.Korean);
		Application.systemLanguage = SystemLanguage.English;
		Assert.Equal(UiManager.UI_STATE.READY_MAIN, UiManager.UiState);
		Assert.Equal(mStage.GameStates.READY, mStage.GameState);
		Assert.Equal("1", Game.Text("StepText"));
		Assert.Equal(1, Game.Find("Player").GetComponent<mPlayer>().CurrentTile.GetComponent<mTile>().Step);
		Assert.Equal(3, Game.Find("Levels").transform.childCount - 3);
		Assert.Equal("오늘의 보상!", Game.Title("PopupDaily"));
		Assert.Equal(200, PlayData.GetGold());
		Assert.Equal("200", Game.Text("TotalGoldText"));
		Assert.NotNull(Game.Find("FacebookLoginButton"));
		// Host.Main reads its commands from standard input. With the argument french, the run must
		// log en as its language.
		Console.SetIn(new StringReader("wait 0.1"));
		Host.Main(new[] { "french" });
		Application.systemLanguage = SystemLanguage.English;
		Assert.Contains("(language) en", Game.Log.ToString());
	}

	[Fact]
	public void Attendance_ShowsOnePopupForEachMilestoneCrossed_AndOnlyOnTheDaysFirstLaunch()
	{
		// A saved count of 6 makes today's first launch the seventh day, crossing the 7-day
		// milestone.
		Game.Launch(() => PlayerPrefs.SetInt("AttendanceCount", 6));
		Assert.Equal("+200", Game.Text("Gold"));
		Game.Do("tap DailyOKButton", "wait 0.1");
		Assert.Equal("New character unlocked!\nPlayed on 7 days", Game.Title("PopupNewChr"));
		Game.Do("tap NewChrOKButton", "wait 0.1");
		Assert.Null(Game.Find("PopupNewChr"));
		// A reload through the shop is not the day's first launch, so there is no daily popup and
		// no more gold.
		Game.Do("tap ShopButton", "tap ExitShopButton", "wait 2");
		Assert.Null(Game.Find("PopupDaily"));
		Assert.Equal(200, PlayData.GetGold());
	}

	[Fact]
	public void Play_CountsThePlayAndDrainsTheGaugeUntilTheRunEnds()
	{
		Game.Launch();
		Game.Play();
		Assert.Equal(1, PlayData.GetPlayCount());
		Assert.Equal(mStage.GameStates.PLAY, mStage.GameState);
		Game.Do("wait 1");
		UnityEngine.UI.Slider gauge = Game.Find("ActionGauge").GetComponent<UnityEngine.UI.Slider>();
		Assert.InRange(gauge.value, 1, 4999);
		// The gauge drains as fast at 30 frames a second as at 60.
		float before = gauge.value;
		Game.Do("wait 1");
		float at60 = before - gauge.value;
		// Thirty frames of 1/30 second cover the same second at half the frame rate; the drain
		// must match the previous second's drain within 75.
		for (int i = 0; i < 30; i++)
			Engine.Frame(1f / 30f);
		Assert.InRange(before - at60 - gauge.value, at60 - 75, at60 + 75);
		// Ten more seconds without a step empty the gauge and end the run.
		Game.Do("wait 10");
		Assert.Equal(mStage.GameStates.FINISH, mStage.GameState);
		Assert.NotNull(Game.Find("PanelGameOver"));
	}

	[Fact]
	public void TurnScheme_LeftTurnsAndRightMoves_AndTheWalkGoesOnPastTheFirstLevels()
	{
		// The saved best of 5 is passed during the walk, so the play best follows the step text up
		// to 71.
		Game.Launch(() => PlayerPrefs.SetInt("BestStep", 5));
		Assert.Equal("Turn", Game.Any("LeftButton").transform.FindChild("Image").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Game.Play();
		Game.Do("wait 1");
		float drained = Game.Find("ActionGauge").GetComponent<UnityEngine.UI.Slider>().value;
		Game.Walk(70);
		Assert.Equal("71", Game.Text("StepText"));
		Assert.Equal("71", Game.Text("PlayBestText"));
		Game.Do("wait 0.2");
		// The gauge has risen above its earlier level despite the time passed, so steps refill it.
		Assert.True(Game.Find("ActionGauge").GetComponent<UnityEngine.UI.Slider>().value > drained);
		Assert.Equal(mStage.GameStates.PLAY, mStage.GameState);
		mStage stage = Game.Find("Stage").GetComponent<mStage>();
		// The stage's handlers are called directly: the turn handler on a turn marker, the move
		// handler anywhere else.
		if (Host.TurnMarkerUnderPlayer()) stage.OnTurnButton(); else stage.OnMoveButton();
		Assert.Equal("72", Game.Text("StepText"));
	}

	[Fact]
	public void DirectionScheme_TheArrowTowardsThePathIsTheRightKey()
	{
		Game.Launch(() => PlayData.SetKeyTypeIsDirection(true));
		Game.Play();
		// With true, Walk presses left when heading left differs from the tile's turn marker, and
		// right otherwise.
		Game.Walk(40, true);
		Assert.Equal("41", Game.Text("StepText"));
		Assert.Equal(mStage.GameStates.PLAY, mStage.GameState);
	}

	[Fact]
	public void Death_SavesTheRecordShakesDropsTheFlagAndShowsGameOver()
	{
		// With a saved best of 3, Walk(4) and a wrong key end on 5, so the best becomes 5, the
		// last best keeps 3 and the total is 5.
		Game.Launch(() => PlayerPrefs.SetInt("BestStep", 3));
		Game.Play();
		Game.Walk(4);
		Game.WrongKey();
		Game.Do("wait 0.2");
		// Mid-death the camera sits off the origin, which is the shake.
		Assert.NotEqual(new Vector3(0, 0, 0), Game.Find("Main Camera").transform.position);
		Game.Do("wait 1.8");
		Assert.Equal(5, PlayData.GetBestStep());
		Assert.Equal(3, PlayData.GetBestStepLast());
		Assert.Equal(5, PlayData.GetTotalStep());
		Assert.Contains("(analytics) GameOver Step=5", Game.Log.ToString());
		Assert.True(Game.Find("BestFlag").activeSelf);
		Assert.Equal("5", Game.Text("GameOverRecordText"));
		Assert.Equal("5", Game.Text("GameOverBestText"));
		Assert.Equal(new Vector3(1, 1, 1), Game.Find("PanelGameOver").transform.localScale);

		Game.Do("tap HomeButton", "wait 2", "tap PlayButton");
		Game.Die();
		Assert.True(Game.Find("Grave").activeSelf);
		Assert.Null(Game.Find("BestTag"));
		// The second run died on its first key and added one step, so the totals differ by 1 and
		// adding 4 gives the expected 5.
		Assert.Equal(5, PlayData.GetTotalStep() - PlayData.GetTotalStepLast() + 4);
	}

	[Fact]
	public void Home_ReloadsOnceHoweverOftenTapped_AndKeepsTheSavedGame()
	{
		Game.Launch();
		Game.Play();
		Game.Walk(3);
		Game.Die();
		int loads = Engine.SceneLoads;
		// Two taps on Home still reload once; the best of 4 from Walk(3) and the wrong key
		// survives the reload.
		Game.Do("tap HomeButton", "tap HomeButton", "wait 2");
		Assert.Equal(loads + 1, Engine.SceneLoads);
		Assert.Equal(UiManager.UI_STATE.READY_MAIN, UiManager.UiState);
		Assert.Equal(mStage.GameStates.READY, mStage.GameState);
		Assert.Equal("1", Game.Text("StepText"));
		Assert.Equal(4, PlayData.GetBestStep());
		Assert.Equal("200", Game.Text("TotalGoldText"));
	}

	[Fact]
	public void Pause_EscapeAndLeavingTheAppPause_ResumePlaysOn_EscapeOnTheMenuQuits()
	{
		Game.Launch();
		Game.Play();
		// Escape during play pauses and stops time; Resume restarts time and the gauge drains
		// again.
		Game.Do("key Escape");
		Assert.NotNull(Game.Find("PanelPause"));
		Assert.Equal(0, Time.timeScale);
		Game.Do("tap ResumeButton");
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Game.Find("PanelPause"));
		float gauge = Game.Find("ActionGauge").GetComponent<UnityEngine.UI.Slider>().value;
		Game.Do("wait 0.5");
		Assert.True(Game.Find("ActionGauge").GetComponent<UnityEngine.UI.Slider>().value < gauge);
		// Going to the background and back leaves the game paused, not running.
		Game.Do("background", "foreground");
		Assert.Equal(mStage.GameStates.PAUSE, mStage.GameState);
		Assert.NotNull(Game.Find("PanelPause"));

		Game.Launch();
		// Escape on the launch screen asks to quit instead of pausing.
		Game.Do("key Escape");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void AutoPlay_WalksByItselfUntilToggledOff()
	{
		Game.Launch();
		Game.Play();
		// Two seconds of autoplay walk 15 to 25 steps; once it is toggled off, a second passes
		// without a step.
		Game.Do("tap AutoButton", "wait 2");
		int walked = int.Parse(Game.Text("StepText"));
		Assert.InRange(walked, 15, 25);
		Game.Do("tap AutoButton", "wait 1");
		Assert.Equal(walked.ToString(), Game.Text("StepText"));
	}
}
