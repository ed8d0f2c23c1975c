/*
 * Shows the entries of Childs one at a time in a loop, switching every Delay seconds while
 * enabled; OnDisable cancels the repeat so re-enabling does not stack a second one.
 */
using UnityEngine;

public class mChildToggle : MonoBehaviour {
	public GameObject[] Childs;
	private int max;
	private int cursor;

	public float Delay = 0.5f;

	// Use this for initialization
	void OnEnable () {
		max = Childs.Length;
		cursor = 0;

		InvokeRepeating("Toggle", Delay, Delay);
	}

	void OnDisable () {
		CancelInvoke("Toggle");
	}

	void Toggle () {
		print("Toggle " + cursor);
		SetOffAll();
		Childs[cursor].SetActive(true);
		cursor++;
		if(cursor >= max) {
			cursor = 0;
		}
	}

	void SetOffAll () {
		for(int i = 0; i < max; i++) {
			Childs[i].SetActive(false);
		}
	}
}
