using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the popups it is sent one at a time: the title, and the gold where it is set, go on the
/// panel's "Title" and "Gold" texts; the next popup shows once the current panel is closed.
/// </summary>
public class mPopupManager : MonoBehaviour {
	private Queue<cPopup> popups = new Queue<cPopup>();
	private cPopup current;

	void AddPopup (cPopup popup) {
		popups.Enqueue(popup);
		if (current == null) {
			ShowNext();
		}
	}

	void Update () {
		if (current != null && !current.Panel.activeSelf) {
			current = null;
			ShowNext();
		}
	}

	void ShowNext () {
		if (popups.Count == 0) {
			return;
		}
		current = popups.Dequeue();
		current.Panel.transform.FindChild("Title").GetComponent<Text>().text = current.Title;
		if (current.Gold > 0) {
			current.Panel.transform.FindChild("Gold").GetComponent<Text>().text = "+" + current.Gold;
		}
		UiManager.ShowPopupAni(current.Panel);
	}
}
