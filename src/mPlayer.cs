using UnityEngine;
using DG.Tweening;

/// <summary>
/// The player on the path. Landing on a tile collects its letter or coin for the stage; on death
/// it falls, then the game-over panel pops up.
/// </summary>
public class mPlayer : MonoBehaviour {
	public GameObject Stage;
	public GameObject UiManagerObject;
	public bool isLeft;
	public GameObject CurrentTile;

	void InitPlayer (GameObject tile) {
		isLeft = tile.GetComponent<mTile>().IsDirLeft;
		MoveToTargetSilence(tile);
	}

	void MoveToTargetSilence (GameObject tile) {
		CurrentTile = tile;
		transform.position = tile.transform.position;
	}

	void MoveToTarget (GameObject tile) {
		MoveToTargetSilence(tile);
		mTile landed = tile.GetComponent<mTile>();
		if (landed.Alphabet > -1) {
			landed.BonusObject.SetActive(false);
			Stage.SendMessage("OnGetAlphabet", landed.Alphabet);
			Stage.SendMessage("InitBonusPassed");
			landed.Alphabet = -1;
		}
		if (landed.Coin != null && landed.Coin.activeSelf) {
			landed.Coin.SetActive(false);
			Stage.SendMessage("OnGetGold", landed.Gold);
		}
	}

	// Falls off on the side it was heading to.
	void OnDie (GameObject tile) {
		transform.rotation = Quaternion.Euler(0, isLeft ? 270 : 0, 0);
		transform.DOMoveY(transform.position.y - 300, 0.5f).SetEase(Ease.InCirc).OnComplete(() => {
			UiManager ui = UiManagerObject.GetComponent<UiManager>();
			ui.OnPlayerDie();
			UiManager.ShowPopupAni(ui.PanelGameOver.gameObject);
		});
	}
}
