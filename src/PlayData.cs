using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;

/// <summary>
/// The saved game, on PlayerPrefs, and the statics shared by one run: isPause and IsThisTimeBest.
/// Values that have a "Last" twin keep there what they held before this run changed them.
/// </summary>
public static class PlayData {
	public static bool isPause;
	public static bool IsThisTimeBest;

	// Seconds from one timed gift to the next.
	public const int GiftCooldownSeconds = 600;

	public static int GetGold () {
		return PlayerPrefs.GetInt("Gold");
	}

	public static void AddGold (int gold) {
		PlayerPrefs.SetInt("Gold", GetGold() + gold);
	}

	// The bonus stage's award is kept as gold.
	public static void SetGettedBonusCoin (int coin) {
		AddGold(coin);
	}

	public static int GetBestStep () {
		return PlayerPrefs.GetInt("BestStep");
	}

	public static int GetBestStepLast () {
		return PlayerPrefs.GetInt("BestStepLast");
	}

	/// <summary>
	/// Keeps the best before this run in BestStepLast; returns whether step is a new best.
	/// </summary>
	public static bool SetBestStep (int step) {
		int best = GetBestStep();
		PlayerPrefs.SetInt("BestStepLast", best);
		if (step <= best) {
			return false;
		}
		PlayerPrefs.SetInt("BestStep", step);
		return true;
	}

	public static int GetTotalStep () {
		return PlayerPrefs.GetInt("TotalStep");
	}

	public static int GetTotalStepLast () {
		return PlayerPrefs.GetInt("TotalStepLast");
	}

	public static void AddTotalStep (int step) {
		PlayerPrefs.SetInt("TotalStepLast", GetTotalStep());
		PlayerPrefs.SetInt("TotalStep", GetTotalStep() + step);
	}

	public static int GetLastStep () {
		return PlayerPrefs.GetInt("LastStep");
	}

	public static void SetLastStep (int step) {
		PlayerPrefs.SetInt("LastStep", step);
	}

	public static int GetLastRecord () {
		return PlayerPrefs.GetInt("LastRecord");
	}

	public static void SetLastRecord (int step) {
		PlayerPrefs.SetInt("LastRecord", step);
	}

	public static int GetPlayCount () {
		return PlayerPrefs.GetInt("PlayCount");
	}

	public static void IncreasePlayCount () {
		PlayerPrefs.SetInt("PlayCount", GetPlayCount() + 1);
	}

	/// <summary>
	/// True once a calendar day: the first call of a day keeps that day.
	/// </summary>
	public static bool IsFirstPlayOnToday () {
		string today = System.DateTime.Now.ToString("yyyy-MM-dd");
		if (PlayerPrefs.GetString("LastPlayDay") == today) {
			return false;
		}
		PlayerPrefs.SetString("LastPlayDay", today);
		return true;
	}

	// Days attended, one a day.
	public static int GetAttendanceCount () {
		return PlayerPrefs.GetInt("AttendanceCount");
	}

	public static int GetAttendanceCountLast () {
		return PlayerPrefs.GetInt("AttendanceCountLast");
	}

	public static void IncreasetAttendanceCount () {
		PlayerPrefs.SetInt("AttendanceCountLast", GetAttendanceCount());
		PlayerPrefs.SetInt("AttendanceCount", GetAttendanceCount() + 1);
	}

	// The highest best-step and total-step milestones already rewarded.
	public static int GetHighestBestStepReward () {
		return PlayerPrefs.GetInt("HighestBestStepReward");
	}

	public static void SetHighestBestStepReward (int score) {
		PlayerPrefs.SetInt("HighestBestStepReward", score);
	}

	public static int GetHighestTotalStepReward () {
		return PlayerPrefs.GetInt("HighestTotalStepReward");
	}

	public static void SetHighestTotalStepReward (int score) {
		PlayerPrefs.SetInt("HighestTotalStepReward", score);
	}

	// The ids of the characters owned; the first character (id 0) is owned from the start.
	public static List<int> GetChrStoreData () {
		List<int> ids = new List<int>();
		foreach (string id in PlayerPrefs.GetString("ChrStore", "0").Split(',')) {
			ids.Add(int.Parse(id));
		}
		return ids;
	}

	public static void SetChrStoreData (List<int> ids) {
		PlayerPrefs.SetString("ChrStore", string.Join(",", ids));
	}

	public static bool IsHaveChr (int id) {
		return GetChrStoreData().Contains(id);
	}

	// The character played.
	public static int GetCharacterId () {
		return PlayerPrefs.GetInt("CharacterId");
	}

	// Which of the letters B, O, N, U, S are collected, one bit each.
	public static bool[] GetAlphabet () {
		int bits = PlayerPrefs.GetInt("Alphabet");
		bool[] got = new bool[5];
		for (int i = 0; i < got.Length; i++) {
			got[i] = (bits & (1 << i)) != 0;
		}
		return got;
	}

	public static void SetAlphabet (int alphabet) {
		PlayerPrefs.SetInt("Alphabet", PlayerPrefs.GetInt("Alphabet") | (1 << alphabet));
	}

	// Taking the bonus uses the five letters up.
	public static void ResetAlphabet () {
		PlayerPrefs.SetInt("Alphabet", 0);
	}

	public static int GetBonusPassedLastGettingPosition () {
		return PlayerPrefs.GetInt("BonusPassedLastGettingPosition");
	}

	public static void SetBonusPassedLastGettingPosition (int position) {
		PlayerPrefs.SetInt("BonusPassedLastGettingPosition", position);
	}

	public static bool GetKeyTypeIsDirection () {
		return PlayerPrefs.GetInt("KeyTypeIsDirection") == 1;
	}

	public static void SetKeyTypeIsDirection (bool isDirection) {
		PlayerPrefs.SetInt("KeyTypeIsDirection", isDirection ? 1 : 0);
	}

	public static bool GetIsBGMOn () {
		return PlayerPrefs.GetInt("BGMOn", 1) == 1;
	}

	public static void SetIsBGMOn (bool isOn) {
		PlayerPrefs.SetInt("BGMOn", isOn ? 1 : 0);
	}

	public static bool GetIsSfxOn () {
		return PlayerPrefs.GetInt("SfxOn", 1) == 1;
	}

	public static void SetIsSfxOn (bool isOn) {
		PlayerPrefs.SetInt("SfxOn", isOn ? 1 : 0);
	}

	// Set when a Game Center connect failed, so that the next opening of its panel tries again.
	public static bool IsTriedConnectedGameCenter () {
		return PlayerPrefs.GetInt("TriedGameCenter") == 1;
	}

	public static void SetIsTriedGameCenter (bool isTried) {
		PlayerPrefs.SetInt("TriedGameCenter", isTried ? 1 : 0);
	}

	/// <summary>
	/// Seconds left before the next timed gift, on the clock; 0 or less when it can be taken. The
	/// first gift needs no wait.
	/// </summary>
	public static int GetRemainGiftTimeSeconds () {
		if (!PlayerPrefs.HasKey("LastGiftTime")) {
			return 0;
		}
		System.DateTime last = new System.DateTime(long.Parse(PlayerPrefs.GetString("LastGiftTime")));
		return GiftCooldownSeconds - (int)(System.DateTime.Now - last).TotalSeconds;
	}

	public static void InitLastGiftTime () {
		PlayerPrefs.SetString("LastGiftTime", System.DateTime.Now.Ticks.ToString());
	}

	public static bool GetFacebookLoginState () {
		return PlayerPrefs.GetInt("FacebookLoginState") == 1;
	}

	public static void SetFacebookLoginState (bool isLoggedIn) {
		PlayerPrefs.SetInt("FacebookLoginState", isLoggedIn ? 1 : 0);
	}

	// Whether the player has ever logged in to Facebook.
	public static bool GetFacebookLoginHistory () {
		return PlayerPrefs.GetInt("FacebookLoginHistory") == 1;
	}

	public static void SetFacebookLoginHistory (bool isLoggedIn) {
		PlayerPrefs.SetInt("FacebookLoginHistory", isLoggedIn ? 1 : 0);
	}

	/// <summary>
	/// Keeps the friends' scores response as JSON; GetFriends gives it back in the same shape, or null
	/// when none was kept.
	/// </summary>
	public static void SetFriends (IDictionary<string, object> friends) {
		PlayerPrefs.SetString("Friends", Json.Serialize(friends));
	}

	public static IDictionary<string, object> GetFriends () {
		if (!PlayerPrefs.HasKey("Friends")) {
			return null;
		}
		return Json.Deserialize(PlayerPrefs.GetString("Friends")) as IDictionary<string, object>;
	}
}
