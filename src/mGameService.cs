using UnityEngine;

/// <summary>
/// Game Center through Unity's Social API. A failed connect sets PlayData's tried flag, so that the
/// next opening of the Game Center panel connects again.
/// </summary>
public class mGameService : MonoBehaviour {
	public const string FacebookAchievementId = "achievement.facebook";

	void Start () {
		Connect();
	}

	void Connect () {
		Social.localUser.Authenticate((bool success) => {
			if (!success) {
				PlayData.SetIsTriedGameCenter(true);
			}
		});
	}

	public static void SendAchievement_Facebook () {
		Social.ReportProgress(FacebookAchievementId, 100.0, (bool success) => {
		});
	}
}
