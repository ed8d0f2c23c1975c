using UnityEngine;

/// <summary>
/// One tile of the path. It carries the plate that marks a turn, and what stands on it: a letter of
/// BONUS, a coin (Coin, worth Gold) or a friend.
/// </summary>
public class mTile : MonoBehaviour {
	public int Step;
	public bool IsDirLeft;
	public int Alphabet = -1;
	public GameObject BonusObject;
	public GameObject Coin;
	public int Gold = 10;
	private GameObject basicPlate;
	private GameObject turnPlate;

	// Places a copy of each plate on the tile once; the tile starts with no turn marker.
	public void SetPlate (GameObject[] Plates) {
		if (basicPlate == null) {
			basicPlate = Instantiate(Plates[0]);
			basicPlate.transform.SetParent(transform, false);
			turnPlate = Instantiate(Plates[1]);
			turnPlate.transform.SetParent(transform, false);
		}
		SetMoveTileVisual();
	}

	void SetTurnTileVisual () {
		basicPlate.SetActive(false);
		turnPlate.SetActive(true);
	}

	void SetMoveTileVisual () {
		basicPlate.SetActive(true);
		turnPlate.SetActive(false);
	}

	void SetAlphabet (int alphabet) {
		Alphabet = alphabet;
	}

	void SetBonusObject (GameObject bonus) {
		BonusObject = bonus;
		bonus.transform.position = transform.position;
	}

	// Friends known only by their profile have nothing to stand on the tile.
	void MakeFriend (cFriend friend) {
		if (friend.FriendObject != null) {
			friend.FriendObject.transform.position = transform.position;
		}
	}
}
