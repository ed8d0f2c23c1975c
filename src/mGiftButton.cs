using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The timed gift's button: shows the time left, and once the cooldown is over it becomes
/// interactable and its gift box shows.
/// </summary>
public class mGiftButton : MonoBehaviour {
	public Text TimeText;
	public GameObject Box;

	void Start () {
		StartRefresh();
	}

	void StartRefresh () {
		CancelInvoke("Refresh");
		InvokeRepeating("Refresh", 0f, 1f);
	}

	void Refresh () {
		int seconds = System.Math.Max(0, PlayData.GetRemainGiftTimeSeconds());
		TimeText.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
		GetComponent<Button>().interactable = seconds == 0;
		if (seconds == 0) {
			Box.SetActive(true);
			CancelInvoke("Refresh");
		}
	}

	void HideBox () {
		Box.SetActive(false);
	}
}
