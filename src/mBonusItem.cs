using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows which of the letters B, O, N, U, S are collected. Where it has a bonus button, the button
/// works only with all five, and taking the bonus uses them up and starts the bonus stage.
/// </summary>
public class mBonusItem : MonoBehaviour {
	public GameObject[] Letters;
	public Button BonusButton;
	public GameObject BonusStage;

	void OnEnable () {
		SetStatus();
	}

	void SetStatus () {
		bool[] collected = PlayData.GetAlphabet();
		bool all = true;
		for (int i = 0; i < Letters.Length; i++) {
			Letters[i].SetActive(collected[i]);
			all &= collected[i];
		}
		if (BonusButton != null) {
			BonusButton.interactable = all;
		}
	}

	// The bonus button's, after UiManager.OnStartBonus has shown the bonus stage.
	public void OnBonusButton () {
		PlayData.ResetAlphabet();
		SetStatus();
		BonusStage.SendMessage("StartBonusMode");
	}
}
