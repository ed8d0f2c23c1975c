using UnityEngine;

/// <summary>
/// One piece of the path: its tiles in walking order, each one column (32) from the one before,
/// towards -x when the path heads left and towards +z when it heads right. Keys and directions are
/// read off that placement.
/// </summary>
public class mLevel : MonoBehaviour {
	public GameObject[] Tiles;

	private const float colSize = 32f;
	private bool hasLevelBefore;
	private bool lastDirectionBefore;

	/// <summary>
	/// Given when the level is placed after another (tileCount tiles already placed): the stage lays
	/// the first tile on in the previous level's last direction, so that direction is the first
	/// tile's, and the first tile is reached with no turn.
	/// </summary>
	public void generateMetaInfo (bool lastDirection, int tileCount) {
		hasLevelBefore = tileCount > 0;
		lastDirectionBefore = lastDirection;
	}

	/// <summary>
	/// True where the path heads left at that tile: it was reached moving left. Each tile keeps its
	/// own in IsDirLeft.
	/// </summary>
	public bool[] GetDirection () {
		bool[] directions = new bool[Tiles.Length];
		for (int i = 1; i < Tiles.Length; i++) {
			directions[i] = Tiles[i].transform.position.x < Tiles[i - 1].transform.position.x;
		}
		directions[0] = hasLevelBefore ? lastDirectionBefore : directions[1];
		for (int i = 0; i < Tiles.Length; i++) {
			Tiles[i].GetComponent<mTile>().IsDirLeft = directions[i];
		}
		return directions;
	}

	/// <summary>
	/// True where reaching that tile needs a turn: its direction differs from the tile before.
	/// </summary>
	public bool[] GetKeyMaps () {
		bool[] directions = GetDirection();
		bool[] keyMaps = new bool[Tiles.Length];
		for (int i = 1; i < Tiles.Length; i++) {
			keyMaps[i] = directions[i] != directions[i - 1];
		}
		return keyMaps;
	}

	public GameObject GetStartTile () {
		return Tiles[0];
	}

	public int GetStartTileCol () {
		return GetCol(Tiles[0]);
	}

	public int GetEndTileCol () {
		return GetCol(Tiles[Tiles.Length - 1]);
	}

	int GetCol (GameObject tile) {
		return (int)System.Math.Round(tile.transform.localPosition.x / colSize);
	}
}
