using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The gold shown on its Text: it starts at the saved gold and runs to a new value.
/// </summary>
public class mCoinValueText : MonoBehaviour {
	private int value;

	void Start () {
		SetValue(PlayData.GetGold());
	}

	void DoChangeValueAnimation (int newValue) {
		DOTween.To(() => value, SetValue, newValue, 0.5f);
	}

	void SetValue (int newValue) {
		value = newValue;
		GetComponent<Text>().text = newValue.ToString();
	}
}
