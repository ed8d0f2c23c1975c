/*
 * Drives the game through Game's scripted commands to check the Facebook flow end to end. A first
 * login rewards gold once, shows a thank-you popup and places each friend's marker on the tile of
 * their score. A run's score is then posted, and a logout followed by a new login pays nothing
 * again. The second test checks that friends come back after FB.Reset and a reload, and that a
 * later fetch adds new friends without showing anyone twice.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests
{
	/// <summary>
	/// Reads the step of the tile under the named friend object. A missing object or a null tile
	/// throws here, so Cy, whose score of 300 is past the tiles built, is checked with TileUnder
	/// directly.
	/// </summary>
	static string StandsOn(string friend)
	{
		return Host.TileUnder(Game.Find(friend)).Step.ToString();
	}

	[Fact]
	public void Login_RewardsTheFirstLoginShowsFriendsOnTheirStepsPostsTheBestAndLogsOut()
	{
		Game.Launch();
		Game.Do("friend 2 Alice 5", "friend 3 Bob 12", "friend 4 Cy 300", "tap DailyOKButton", "tap FacebookLoginButton", "wait 0.2");
		Assert.Contains("logged in with public_profile,email,user_friends", Game.Log.ToString());
		Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);
		Assert.Equal(1200, PlayData.GetGold());
		Assert.Equal("Thanks for logging in with Facebook!", Game.Title("PopupFacebook"));
		Assert.Contains("achievement.facebook", Game.Log.ToString());
		Assert.True(PlayData.GetFacebookLoginState());
		Assert.Equal("5", StandsOn("Friend_Alice"));
		Assert.Equal("12", StandsOn("Friend_Bob"));
		Assert.Null(Host.TileUnder(Game.Find("Friend_Cy")));
		Assert.Equal("FriendThumb", Game.Find("Friend_Bob").transform.FindChild("Thumb").GetComponent<SpriteRenderer>().sprite.name);

		// Walk(6) then a wrong key gives a record of 7, the same arithmetic as the death test's
		// Walk(4) giving 5, so the posted score must read 7.
		Game.Do("tap FacebookOKButton", "tap PlayButton");
		Game.Walk(6);
		Game.Die();
		IGraphResult scores = null;
		FB.API("/app/scores", HttpMethod.GET, result => scores = result);
		Game.Do("wait 0.1");
		Assert.Contains("{\"id\":\"1\",\"name\":\"Me\"},\"score\":7}", scores.ToString());

		Game.Do("tap HomeButton", "wait 2");
		Assert.Equal(new[] { "Alice", "Bob", "Cy" }, mFacebook.Friends.Select(f => f.Name).OrderBy(n => n));
		Game.Do("tap SettingButton", "tap LogoutButton");
		Assert.False(FB.IsLoggedIn);
		Assert.NotNull(Game.Find("FacebookLoginButton"));
		// Gold stays at 1200 and no popup comes up: the first-login reward is paid only once, even
		// across a logout.
		Game.Do("tap FacebookLoginButton", "wait 0.2");
		Assert.Equal(1200, PlayData.GetGold());
		Assert.Null(Game.Find("PopupFacebook"));
	}

	[Fact]
	public void KeptScores_BringTheFriendsBackAfterAReload()
	{
		Game.Launch();
		Game.Do("friend 2 Alice 5", "tap DailyOKButton", "tap FacebookLoginButton", "wait 0.2", "tap FacebookOKButton");
		// FB.Reset drops the login before the shop round trip reloads the scene, so Alice can only
		// reappear from what the game kept.
		FB.Reset();
		Game.Do("tap ShopButton", "tap ExitShopButton", "wait 2");
		Assert.Equal("5", StandsOn("Friend_Alice"));
		Assert.Equal("Alice", mFacebook.Friends.Single().Name);

		// A fresh fetch over the kept scores: new friends show, nobody is shown twice.
		Game.Do("friend 2 Alice 5", "friend 3 Bob 12", "tap SettingButton", "tap LogoutButton", "tap FacebookLoginButton", "wait 0.2");
		Assert.Single(Engine.AllObjects(), o => o.name == "Friend_Alice");
		Assert.Equal("12", StandsOn("Friend_Bob"));
		Assert.Equal(new[] { "Alice", "Bob" }, mFacebook.Friends.Select(f => f.Name).OrderBy(n => n));
	}
}
