/*
 * Logs in through the Facebook SDK, loads the app's score list, and turns each entry into a
 * cFriend with an instantiated panel and a downloaded picture, then asks Stage to run InitFriends.
 * Awake rebuilds Friends from the score result kept by PlayData, so panels exist before any
 * network call. Login first asks for read permissions and, on success, for publish permissions.
 * Only that second callback grants the first-login reward, saves the login state and fetches
 * scores. OnGetScores reuses panels found by their "Friend_" name and replaces the static Friends
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Facebook;
using Facebook.Unity;
using UnityEngine.UI;
using SmartLocalization;

public class mFacebook : MonoBehaviour {
	public Button FacebookLoginButton;
	public Button SettingFBLogoutButton;
	public GameObject Stage;
	public GameObject PopupManager;
	public GameObject PanelFacebookReward;
	public GameObject FriendPrefab;
	public GameObject FriendObjectList;
	public  Text LogText;
	private string logMessage;
	/// <summary>
	/// Static, so the list outlives this component; each load path assigns a new list rather than
	/// editing the old one.
	/// </summary>
	public static List<cFriend> Friends;
	public static List<cFriend> FriendsReady;

	void Awake () {
		InitFriendsByLastData();
	}

	/// <summary>
	/// Both buttons are hidden first and then chosen by the saved login state; when FB.Init is
	/// still pending, OnInitComplete later sets them again from the SDK's own state.
	/// </summary>
	void StartAfterSplash () {
		FacebookLoginButton.gameObject.SetActive(false);
		SettingFBLogoutButton.gameObject.SetActive(false);
		if (!FB.IsInitialized) {
			FB.Init(OnInitComplete, OnHideUnity, null);
		} else {
			if (PlayData.GetFacebookLoginState()) {
				FB.ActivateApp();
				if (!FB.IsLoggedIn) {
					LoginWithRead();
				} else {
					GetFriends();
				}
			}
		}

		if (PlayData.GetFacebookLoginState()) {
			Stage.SendMessage("InitFriends");
			SettingFBLogoutButton.gameObject.SetActive(true);
		} else {
			FacebookLoginButton.gameObject.SetActive(true);
			SettingFBLogoutButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Expects a "data" list whose entries hold a "score" and a "user" dictionary with "id" and
	/// "name"; a missing key throws KeyNotFoundException. When PlayData has no saved result,
	/// Friends is left as it was.
	/// </summary>
	void InitFriendsByLastData () {
		IDictionary<string, object> lastFriends = PlayData.GetFriends();
		if(lastFriends != null) {
			Friends = new List<cFriend>();

			List<object> scoresList = (List<object>) lastFriends["data"];

			foreach(object score in scoresList) {
				var entry = (Dictionary<string, object>) score;
				var user = (Dictionary<string, object>) entry["user"];

				cFriend friend = new cFriend();
				friend.ID = user["id"].ToString();
				friend.Name = user["name"].ToString();
				friend.BestStep = System.Convert.ToInt32(entry["score"]);
				MakeFriend(friend);
				Friends.Add(friend);
			}
		}
	}

	void OnInitComplete() {
        logMessage = string.Format("OnInitCompleteCalled IsLoggedIn='{0}'" + " IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized);
        if (AccessToken.CurrentAccessToken != null) {
        	logMessage = logMessage + " \nFB: AccessToken: " + AccessToken.CurrentAccessToken.ToString();
        	LogText.text = logMessage;
	    } else  {
	    	logMessage = logMessage + " \n FB: AccessToken: IS NULL";
        	LogText.text = logMessage;
	    }

	    // A logged-in user goes straight to GetScores; a failed initialization clears the saved
	    // login state, so the next StartAfterSplash shows the login button.
	    if (FB.IsInitialized) {
	    	// Signal an app activation App Event
			FB.ActivateApp();
			logMessage = logMessage + " \n FB: IsInitialized: Get Friends!";
        	LogText.text = logMessage;
			if(FB.IsLoggedIn) {
				FacebookLoginButton.gameObject.SetActive(false);
				SettingFBLogoutButton.gameObject.SetActive(true);
				GetScores();
			} else {
				FacebookLoginButton.gameObject.SetActive(true);
				SettingFBLogoutButton.gameObject.SetActive(false);
			}
	    } else {
	    	logMessage = logMessage + " \n FB: AccessToken: Failed to Initialize the Facebook SDK";
        	LogText.text = logMessage;
	    	FacebookLoginButton.gameObject.SetActive(true);
	    	PlayData.SetFacebookLoginState(false);
	    	SettingFBLogoutButton.gameObject.SetActive(false);
	    }
    }

    void OnHideUnity(bool isGameShown) {
        if (!isGameShown) {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        } else {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// _self is expected to be the logout button, which hides itself; clearing the saved state
    /// stops StartAfterSplash from attempting login on the next launch.
    /// </summary>
    public void OnPressFacebookLogoutButton (GameObject _self) {
    	FacebookLoginButton.gameObject.SetActive(true);
    	FB.LogOut();
    	_self.SetActive(false);
    	PlayData.SetFacebookLoginState(false);
    }

    public void OnPressFacebookButton() {
        LoginWithRead ();
    }

    /// <summary>
    /// A successful read login chains straight into the publish-permission login; scores are
    /// fetched and the state saved only in OnLoginWithPublish.
    /// </summary>
    void OnLoginWithRead (ILoginResult result) {
    	if (FB.IsLoggedIn) {
        	AccessToken accessToken = AccessToken.CurrentAccessToken;
        	foreach (string perm in accessToken.Permissions) {
	        }
	        SettingFBLogoutButton.gameObject.SetActive(true);
	        LoginWithPublish ();
    	} else {
	    	FacebookLoginButton.gameObject.SetActive(true);
	    }
    }

    void LoginWithRead() {
    	List<string> permissionsList = new List<string> ();
		permissionsList.Add ("public_profile");
		permissionsList.Add ("email");
		permissionsList.Add ("user_friends");
		FB.LogInWithReadPermissions (permissionsList, OnLoginWithRead);
    }


    void LoginWithPublish() {
    	List<string> permissionsList = new List<string> ();
		permissionsList.Add ("publish_actions");
		FB.LogInWithPublishPermissions (permissionsList, OnLoginWithPublish);
    }
    void OnLoginWithPublish (ILoginResult result) {
    	if (FB.IsLoggedIn) {
			// The history flag is set after the 1000 gold and popup, so the reward is granted once
			// per saved history, not once per login.
			if (!PlayData.GetFacebookLoginHistory()) {
				mGameService.SendAchievement_Facebook();
				cPopup newPopup = new cPopup();
				newPopup.Panel = PanelFacebookReward.gameObject;
				newPopup.Manager = PopupManager;
				newPopup.Title = LanguageManager.Instance.GetTextValue("Pop.FacebookReward");

				PopupManager.SendMessage("AddPopup", newPopup);

				PlayData.AddGold(1000);
				PlayData.SetFacebookLoginHistory(true);
			}

        	AccessToken accessToken = AccessToken.CurrentAccessToken;
        	foreach (string perm in accessToken.Permissions) {
	        }

	    	FacebookLoginButton.gameObject.SetActive(false);
	        SettingFBLogoutButton.gameObject.SetActive(true);
	        GetScores ();
	        PlayData.SetFacebookLoginState(true);
    	} else {
    		SettingFBLogoutButton.gameObject.SetActive(false);
    		FacebookLoginButton.gameObject.SetActive(true);
    		PlayData.SetFacebookLoginState(false);
    	}
    }



    void GetFriends () {
    	// Each friend is built and added to Friends, then InitFriends places them.
    	FB.API("me/taggable_friends?fields=id,name,first_name,middle_name,last_name,picture.width(300).height(300)", HttpMethod.GET, OnGetFreiends);
    }

    /// <summary>
    /// On error it returns before replacing Friends, so the previous list stays.
    /// </summary>
    void OnGetFreiends(IGraphResult result) {
    	if(result.Error != null) {
    		logMessage += " \n OnGetFriends: ERROR! \n";
	    	LogText.text = logMessage;
    		return;
    	}

        Friends = new List<cFriend>();

        logMessage += " \n OnGetFriends:  \n";
        logMessage = logMessage + result.ToString() + ":  \n";
        LogText.text += logMessage;

        if (result.ResultDictionary != null) {
        	IDictionary<string, object> friends = result.ResultDictionary;
            List<object> scoresList = (List<object>) friends["data"];

            foreach(object score in scoresList) {
            	var entry = (Dictionary<string, object>) score;

            	cFriend friend = new cFriend();
    			friend.ID = entry["id"].ToString();
    			friend.Name = entry["name"].ToString();
    			// The request asks for no score field, so BestStep is a random 10 to 49; the int
    			// Random.Range excludes 50.
    			friend.BestStep = Random.Range(10, 50);
                friend.ImgUrl = Util.DeserializePictureURLObject(Util.ToDict(score)["picture"]);
                Friends.Add(friend);
    		}

    		Stage.SendMessage("InitFriends");
		}

		LogText.text = logMessage;
    }

    /// <summary>
    /// The panel name, "Friend_" plus the friend's name, is the key that OnGetScores searches with
    /// FindChild, so two friends with the same name share one lookup. SetParent with false keeps
    /// the prefab's local layout under the list.
    /// </summary>
    void MakeFriend (cFriend friend) {
    	GameObject Panel = Instantiate(FriendPrefab);
    	Panel.name = "Friend_" + friend.Name;
    	Panel.transform.SetParent(FriendObjectList.transform, false);

    	GameObject thumb = Panel.transform.FindChild("Thumb").gameObject;
    	friend.FriendObject = Panel;
    	StartCoroutine(GetImageToFriendThumb(thumb, "http://graph.facebook.com/" + friend.ID + "/picture" + "?width=150&height=150"));
    }

    /// <summary>
    /// yield return www resumes once the download ends; on error the thumbnail keeps the prefab's
    /// sprite. With the pivot at the bottom-left and 10 pixels per unit, a 150-pixel picture spans
    /// 15 units before the 2.6 scale.
    /// </summary>
    IEnumerator GetImageToFriendThumb (GameObject target, string imgUrl) {
    	WWW www = new WWW(imgUrl);
        yield return www;
        if (www.isDone) {
            if (www.error == null) {
                Sprite image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0,0), 10);
				target.GetComponent<SpriteRenderer>().sprite = image;
				target.transform.localPosition = new Vector3(-21f, 24.1f,20.5f);
				target.transform.localScale = new Vector3(2.6f,2.6f,1f);
            }
        }
        www.Dispose();
    }

	/// <summary>
	/// Returns an empty string when the key is absent; a present value that is not a string throws
	/// InvalidCastException on the cast.
	/// </summary>
	private static string getDataValueForKey(Dictionary<string, object> dict, string key)
	{
	    object value;
	    if (dict.TryGetValue(key, out value))
	        return (string) value;
	    else
        return string.Empty;
	}

	public void GetScores () {
	    FB.API("/app/scores?fields=score,user.limit(200)", HttpMethod.GET, OnGetScores);
	}

    void OnGetScores (IGraphResult result) {
    	if(result.Error != null) {
    		logMessage += " \n OnGetScores: ERROR! \n";
	    	LogText.text = logMessage;
    		return;
    	}

        logMessage += " \n OnGetScores:  \n";

        // Entries go into a separate list that becomes Friends only after every entry parses, so a
        // cast failure midway leaves the old Friends in place.
        FriendsReady = new List<cFriend>();

        IDictionary<string, object> friends = result.ResultDictionary;
        // The raw dictionary is saved before parsing; InitFriendsByLastData parses this same shape
        // when it reads PlayData.GetFriends.
        PlayData.SetFriends(friends);
        List<object> scoresList = (List<object>) friends["data"];

        foreach(object score in scoresList) {
        	var entry = (Dictionary<string, object>) score;
        	var user = (Dictionary<string, object>) entry["user"];

        	cFriend friend = new cFriend();
			friend.ID = user["id"].ToString();
			friend.Name = user["name"].ToString();
			friend.BestStep = System.Convert.ToInt32(entry["score"]);
			// A friend already shown, from the kept scores or an earlier login, keeps its panel.
			Transform shown = FriendObjectList.transform.FindChild("Friend_" + friend.Name);
			if (shown != null) friend.FriendObject = shown.gameObject; else MakeFriend(friend);
			FriendsReady.Add(friend);
		}

		// The fresh result becomes Friends, replacing a cached list.
		Friends = FriendsReady;
		Stage.SendMessage("InitFriends");
    }


	/// <summary>
	/// Posts the best step stored in PlayData as this user's score, and does nothing when not
	/// logged in.
	/// </summary>
	public static void SetScores () {
	    if (FB.IsLoggedIn) {
		    var formData = new Dictionary<string, string> ();
		    string bestStep = PlayData.GetBestStep().ToString();
		    formData ["score"] = bestStep;
		    FB.API ("/me/scores", HttpMethod.POST, delegate(IGraphResult result) {
		    }, formData);
		}
	}


	/// <summary>
	/// Same as SetScores() but posts the given value instead of the stored best step.
	/// </summary>
	public static void SetScores (int _value) {
	    if (FB.IsLoggedIn) {
		    var formData = new Dictionary<string, string> ();
		    string bestStep = _value.ToString();
		    formData ["score"] = bestStep;
		    FB.API ("/me/scores", HttpMethod.POST, delegate(IGraphResult result) {
		    }, formData);
		}
	}
}
