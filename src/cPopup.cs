using UnityEngine;

/// <summary>
/// One popup for PopupManager's queue: the panel to show, its title and, where set, its gold.
/// </summary>
public class cPopup {
	public GameObject Panel;
	public GameObject Manager;
	public string Title;
	public int Gold;
}
