// Stand-in for VoxelBusters NativePlugins: a plain stand-in, not the plugin's code. The review prompt only
// says that it was asked for; the demo base and data types are empty.
using UnityEngine;

public static class NPBinding
{
	public static VoxelBusters.NativePlugins.Utility Utility = new VoxelBusters.NativePlugins.Utility();
}

namespace VoxelBusters.NativePlugins
{
	public class Utility
	{
		public RateMyApp RateMyApp = new RateMyApp();
	}

	public class RateMyApp
	{
		public void AskForReviewMyWay() { Debug.Log("(review) the player is asked to review the app"); }
	}

	public class NPDisabledFeatureDemo : MonoBehaviour { }

	public class AddressBookContact { }
}

namespace VoxelBusters.Utility
{
	public class GUIScrollView { }
}
