using UnityEngine;

/// <summary>
/// The background music: plays from the start when BGM is on; UiManager stops and plays it.
/// </summary>
public class mBGM : MonoBehaviour {
	private AudioSource AudioPlayer;

	void Start () {
		AudioPlayer = GetComponent<AudioSource>();
		if (PlayData.GetIsBGMOn()) {
			PlayBGM();
		}
	}

	void PlayBGM () {
		AudioPlayer.Play();
	}

	void StopBGM () {
		AudioPlayer.Stop();
	}
}
