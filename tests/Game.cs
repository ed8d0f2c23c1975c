using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One engine and one saved game per process: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as a fresh install through the example's scene, and plays it with the example's
/// commands.
/// </summary>
static class Game
{
	public static StringWriter Log;

	public static void Launch(Action beforeLaunch = null)
	{
		PlayerPrefs.DeleteAll();
		FB.Reset();
		mFacebook.Friends = mFacebook.FriendsReady = null;
		PlayData.IsThisTimeBest = PlayData.isPause = false;
		UiManager.UiState = UiManager.UI_STATE.READY_SPLASH;
		mStage.GameState = mStage.GameStates.IDLE;
		Time.timeScale = 1;
		Engine.QuitRequested = false;
		UnityEngine.Random.InitState(7);
		beforeLaunch?.Invoke();
		Log = new StringWriter();
		Console.SetOut(Log);
		Engine.BuildScene = Scene.Build;
		Engine.LoadScene();
		Do("wait 2");
	}

	public static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Host.Run(command);
	}

	public static GameObject Find(string name) { return GameObject.Find(name); }

	/// <summary>An object of that name, shown or not.</summary>
	public static GameObject Any(string name) { return Engine.AllObjects().First(o => o.name == name); }

	public static string Text(string name) { return Any(name).GetComponent<Text>().text; }

	public static string Title(string popup) { return Any(popup).transform.FindChild("Title").GetComponent<Text>().text; }

	/// <summary>Closes the launch's daily popup and starts a run.</summary>
	public static void Play()
	{
		Do("tap DailyOKButton", "wait 0.1", "tap PlayButton");
	}

	/// <summary>Takes the right key each step, as a player reads the tile under the player.</summary>
	public static void Walk(int steps, bool directionKeys = false)
	{
		for (int i = 0; i < steps; i++)
		{
			bool turn = Host.TurnMarkerUnderPlayer();
			bool left = directionKeys ? Host.HeadingLeft() != turn : turn;
			Assert.True(Host.Tap(left ? "LeftButton" : "RightButton"));
		}
	}

	/// <summary>Ends the run with the wrong key and lets the game-over panel come up.</summary>
	public static void Die()
	{
		WrongKey();
		Do("wait 2");
	}

	public static void WrongKey()
	{
		Host.Tap(Host.TurnMarkerUnderPlayer() ? "RightButton" : "LeftButton");
	}
}
