using UnityEngine;

/// <summary>
/// A Facebook friend and its best step; FriendObject is what stands on that step's tile.
/// </summary>
public class cFriend {
	public string ID;
	public string Name;
	public int BestStep;
	public string ImgUrl;
	public GameObject FriendObject;
}
