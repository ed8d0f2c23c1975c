/*
 * Checks the game-over screen and what follows a run. This covers the record and best display,
 * milestone popups and character unlocks, the ad and review prompts keyed to the play count, the
 * gift cooldown, letter and coin pickups, and the bonus stage. Most tests seed PlayerPrefs or
 * PlayData in Launch's hook, before the scene loads, so the game reads them as a saved game.
 * RunAndDie then plays a short run.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameOverTests
{
	/// <summary>
	/// Closes the daily popup, takes the given number of correct steps and dies, leaving the
	/// game-over panel up after Die's two-second wait.
	/// </summary>
	static void RunAndDie(int steps)
	{
		Game.Play();
		Game.Walk(steps);
		Game.Die();
	}

	[Fact]
	public void GameOver_ShowsTheRunSlidesTheButtonsIn_RewardsAndUnlocksOnce()
	{
		// A saved best of 99 and a 100-step walk end on a record of 101, past the best-step
		// milestone of 100, so the unlock popup is due.
		Game.Launch(() => { PlayerPrefs.SetInt("BestStep", 99); PlayData.SetAlphabet(1); });
		Game.Play();
		Game.Walk(100);
		Game.WrongKey();
		Game.Do("wait 1");
		Assert.Equal("101", Game.Text("GameOverRecordText"));
		Assert.NotNull(Game.Find("BestTag"));
		// One second in, the gift button is still off-screen at -1800 and Retry is not yet shown;
		// Retry only appears once the popup is dismissed.
		Assert.Equal(-1800, Game.Find("GiftButton").transform.localPosition.x);
		Assert.Null(Game.Find("RetryButton"));
		Assert.True(Game.Find("O").activeSelf);
		Assert.Null(Game.Find("B"));
		Assert.Equal("New character unlocked!\nBest step 100 reached", Game.Title("PopupNewChr"));
		Game.Do("wait 1", "tap NewChrOKButton", "wait 0.1");
		Assert.NotNull(Game.Find("RetryButton"));
		Assert.Null(Game.Find("PopupNewChr"));
		Assert.Equal(new[] { 0, 1, 3 }, PlayData.GetChrStoreData());

		Game.Do("tap RetryButton", "wait 2");
		// A 2-step run stays far below the best of 101, so neither the best tag nor the unlock
		// popup comes back, and the best text keeps 101.
		RunAndDie(2);
		Assert.Null(Game.Find("PopupNewChr"));
		Assert.Null(Game.Find("BestTag"));
		Assert.Equal("101", Game.Text("GameOverBestText"));
	}

	[Fact]
	public void Rewards_EachMilestoneReachedSinceTheLastRewardQueuesItsPopup()
	{
		// With the last best-step reward at 100, a best of 250 and 4995 total steps, a short run
		// crosses two milestones at once.
		Game.Launch(() => { PlayerPrefs.SetInt("BestStep", 250); PlayData.SetHighestBestStepReward(100); PlayerPrefs.SetInt("TotalStep", 4995); });
		RunAndDie(5);
		Assert.Equal(200, PlayData.GetHighestBestStepReward());
		Assert.Equal(5000, PlayData.GetHighestTotalStepReward());
		Assert.Equal("New character unlocked!\nBest step 200 reached", Game.Title("PopupNewChr"));
		Game.Do("tap NewChrOKButton", "wait 0.1");
		// The popups queue: the total-step popup shows only after the best-step one is dismissed.
		Assert.Equal("New character unlocked!\nTotal steps 5000 reached", Game.Title("PopupNewChr"));
	}

	[Fact]
	public void Unlocks_TheTotalStepRequirementIsCheckedBeforeTheBestStep()
	{
		// 995 saved steps plus this run's steps reach 1000 total while the best stays under 50, so
		// only total-step requirements can be met.
		Game.Launch(() => PlayerPrefs.SetInt("TotalStep", 995));
		RunAndDie(5);
		// Penguin needs 300 total steps, Owl 1000 total or 100 best, Duck 50 best.
		Assert.Equal(new[] { 0, 2, 3 }, PlayData.GetChrStoreData());
	}

	[Fact]
	public void PlayCount_AnAdEveryTenthPlay_TheReviewPromptEveryThirtyFirstUnlessAnAdRuns()
	{
		// RunAndDie adds one play, so the counts tested are 10, 31, 310 and 61. At 310, a multiple
		// of both 10 and 31, the ad runs and the review prompt is skipped. At 61, neither shows.
		foreach (var (played, ad, review) in new[] { (9, true, false), (30, false, true), (309, true, false), (60, false, false) })
		{
			Game.Launch(() => PlayerPrefs.SetInt("PlayCount", played));
			RunAndDie(1);
			Assert.Equal(ad, Game.Log.ToString().Contains("(ads) an ad is shown"));
			Assert.Equal(review, Game.Log.ToString().Contains("(review)"));
		}
	}

	[Fact]
	public void Gift_NothingBeforeTheCooldownEnds_ThenGoldPopupAndANewCountdown()
	{
		Game.Launch(() => PlayData.InitLastGiftTime());
		RunAndDie(1);
		Assert.False(Host.Tap("GiftButton"));
		// The handler is called directly, past the button's refused tap; gold must still read 200
		// and the countdown must keep running.
		Game.Find("PanelGameOver").GetComponent<mGameOver>().OnGiftButton(Game.Find("GiftButton"));
		Assert.Equal(200, PlayData.GetGold());
		Assert.NotEqual("00:00", Game.Text("GiftTimeText"));

		// Backdating LastGiftTime by the whole cooldown ends it, and the timer text needs a
		// one-second wait to show 00:00.
		PlayerPrefs.SetString("LastGiftTime", System.DateTime.Now.AddSeconds(-PlayData.GiftCooldownSeconds).Ticks.ToString());
		Game.Do("wait 1");
		Assert.Equal("00:00", Game.Text("GiftTimeText"));
		Assert.True(Host.Tap("GiftButton"));
		Assert.Equal(400, PlayData.GetGold());
		Assert.False(Game.Find("GiftButton").GetComponent<Button>().interactable);
		Game.Do("wait 1");
		// Gold is added at the tap, but the popup's +200 and the coin text are only read after a
		// wait.
		Assert.Equal("+200", Game.Find("PopupGift").transform.FindChild("Gold").GetComponent<Text>().text);
		Assert.Equal("400", Game.Text("CoinValueText"));
		Assert.NotEqual("00:00", Game.Text("GiftTimeText"));
		Game.Do("tap GiftOKButton");
		Assert.Null(Game.Find("GiftBox"));
	}

	[Fact]
	public void LettersAndCoins_WalkingOverThemCollectsThem()
	{
		Game.Launch();
		Game.Play();
		Game.Walk(10);
		// Launch seeds Random with 7, so coins fall in the same places each run; ten steps earn 10
		// gold over the daily 200.
		Assert.Equal(210, PlayData.GetGold());
		Game.Do("tap AutoButton", "wait 60", "tap AutoButton");
		Assert.Equal(new[] { true, false, false, false, false }, PlayData.GetAlphabet());
		Assert.NotNull(Game.Find("B"));
		Assert.Null(Game.Find("Letter_B"));
		// The B letter object exists before it is shown; twelve more seconds make it active.
		Game.Do("wait 12");
		Assert.True(Game.Find("B").activeSelf);
		Assert.Equal("60", Game.Text("RunGoldText"));

		// Steps kept from earlier runs bring the next letter sooner: one long overdue comes on step 10.
		Game.Launch(() => PlayerPrefs.SetInt("BonusPassedLastGettingPosition", 600));
		Game.Play();
		Game.Walk(10);
		Assert.True(PlayData.GetAlphabet()[0]);
	}

	[Fact]
	public void BonusStage_WithAllFiveLetters_AwardsCoinsAndReturnsToGameOver()
	{
		Game.Launch(() => PlayerPrefs.SetInt("Alphabet", 31));
		RunAndDie(1);
		int gold = PlayData.GetGold();
		// The game-over gold is read before the bonus, so the award can be checked on its own.
		Game.Do("tap BonusButton", "wait 0.5");
		Assert.NotEqual(0, Game.Find("BonusBoxDefault").transform.localRotation.eulerAngles.y);
		Game.Do("wait 3.5");
		Assert.NotNull(Game.Find("BonusBoxOpen"));
		int award = int.Parse(Game.Text("BonusCoinValueText"));
		Assert.InRange(award, 300, 499);
		// When the box opens, the award is shown but not yet added; one more second adds it.
		Assert.Equal(gold, PlayData.GetGold());
		Game.Do("wait 1");
		Assert.Equal(gold + award, PlayData.GetGold());
		Game.Do("tap BonusOKButton");
		Assert.NotNull(Game.Find("PanelGameOver"));
		Assert.Null(Game.Find("PanelBonusStage"));
		Assert.False(Game.Find("BonusButton").GetComponent<Button>().interactable);
		// Using the bonus clears every letter and disables the bonus button.
		Assert.Equal(new bool[5], PlayData.GetAlphabet());
	}
}
