/*
 * Shows a Unity Ads ad with no options or result callback.
 */
using UnityEngine.Advertisements;

public class mUnityAds {
	public static void ShowAd () {
		Advertisement.Show();
	}
}
