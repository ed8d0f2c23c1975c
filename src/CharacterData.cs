using UnityEngine;

/// <summary>
/// A character of the shop: unlocked by total steps or by best step, whichever is set above 0.
/// </summary>
public class CharacterData : MonoBehaviour {
	public int id;
	public string title;
	public int reqBestStep;
	public int reqTotalStep;
}
