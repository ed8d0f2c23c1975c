using UnityEngine;
using SmartLocalization;

/// <summary>
/// Empty behaviour; language selection is done in mLocalization.
/// </summary>
public class mLocal : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
