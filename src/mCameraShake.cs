using UnityEngine;
using DG.Tweening;

/// <summary>
/// Shakes the camera it sits on when the player dies.
/// </summary>
public class mCameraShake : MonoBehaviour {
	void ShakeCamera (GameObject target) {
		transform.DOShakePosition(0.5f, 10, 10, 90, false);
	}
}
