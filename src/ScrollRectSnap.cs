using UnityEngine;

/// <summary>
/// The shop's character list (prefab, one per character id); the character played turns while the
/// shop is open.
/// </summary>
public class ScrollRectSnap : MonoBehaviour {
	public GameObject[] prefab;
	public float RotateSpeed = 90f;
	private bool isRotating;

	void BeginRotate () {
		isRotating = true;
	}

	void Update () {
		if (isRotating) {
			Transform chr = prefab[PlayData.GetCharacterId()].transform;
			chr.localRotation = Quaternion.Euler(0, chr.localRotation.eulerAngles.y + RotateSpeed * Time.deltaTime, 0);
		}
	}
}
