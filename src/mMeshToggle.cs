/*
 * Flips between two bodies every 0.4 s after a 0.1 s start, only when both are assigned; the first
 * flip shows ToggleBody because isToggle starts false.
 */
using UnityEngine;

public class mMeshToggle : MonoBehaviour {
	public GameObject DefaultBody;
	public GameObject ToggleBody;

	bool isToggle;
	// Use this for initialization
	void Start () {
		if(DefaultBody != null && ToggleBody != null) {
			InvokeRepeating("ToggleMesh", 0.1f, 0.4f);
		}
	}
	
	public void ToggleMesh () {
		isToggle = !isToggle;

		if(isToggle) {
			ToggleBody.SetActive(true);
			DefaultBody.SetActive(false);
		} else {
			DefaultBody.SetActive(true);
			ToggleBody.SetActive(false);
		}
	}
}
