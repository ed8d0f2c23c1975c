using UnityEngine;

/// <summary>
/// The scene's start, run again on every load: hands the plates to the stage and builds it, then
/// after the splash opens the menu and starts Facebook.
/// </summary>
public class mSplash : MonoBehaviour {
	public GameObject[] Plates;
	public mStage Stage;
	public GameObject Facebook;
	public float SplashSeconds = 1f;

	void Start () {
		Stage.SetPlate(Plates);
		Stage.SendMessage("initStage");
		Invoke("EndSplash", SplashSeconds);
	}

	void EndSplash () {
		UiManager.UiState = UiManager.UI_STATE.READY_MAIN;
		Facebook.SendMessage("StartAfterSplash");
	}
}
