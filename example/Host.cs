/*
 * Runs the game as a text console. An optional first argument picks the system language,
 * Scene.Build is handed to Engine as the scene builder before the scene loads, and each line read
 * from standard input goes to Run. Run splits the line into words and then does one of these:
 * advances Engine time, holds a key, taps a button through Tap, pauses or resumes, adds a friend,
 * or prints the visible scene with Show. Show uses TileUnder, TurnMarkerUnderPlayer and
 * HeadingLeft to describe friends and the player's tile.
 */
using System;
using System.Globalization;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game: builds the scene, runs the frame loop, and takes the player's
/// commands on standard input, one a line. An optional first argument sets the system language.
/// </summary>
public static class Host
{
	const string Usage = "commands: tap NAME | wait SECONDS | key NAME | background | foreground | friend ID NAME SCORE | show";

	public static void Main(string[] args)
	{
		// The name is matched case-insensitively, so "french" gives SystemLanguage.French; a name
		// that is no SystemLanguage member sets Unknown instead of failing.
		if (args.Length > 0)
			Application.systemLanguage = Enum.TryParse(args[0], true, out SystemLanguage language) ? language : SystemLanguage.Unknown;
		Console.WriteLine(Usage);
		Engine.BuildScene = Scene.Build;
		Engine.LoadScene();
		string line;
		// QuitRequested is checked before ReadLine, so no further line is read once a quit is
		// requested; end of input makes ReadLine return null and also ends the loop.
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// Piped commands are not shown by the terminal, so they are echoed after a prompt to
			// keep the output readable as a transcript.
			if (Console.IsInputRedirected)
				Console.WriteLine("> " + line);
			// A failing command, such as one with a missing word or a number that doesn't parse,
			// is printed and the loop goes on with the next line.
			try
			{
				Run(line);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
			}
		}
	}

	public static void Run(string line)
	{
		// RemoveEmptyEntries lets runs of spaces separate words, so "wait   2" still gives two
		// words. A blank line gives none, and FirstOrDefault then yields null.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault())
		{
			case null: break;
			case "tap": Tap(words[1]); break;
			// Invariant culture keeps "0.5" meaning half a second whatever the machine's locale.
			case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
			case "key":
				// Enum.Parse is case-sensitive here, so the name must match a KeyCode member
				// exactly, as in LeftArrow. The key is then held through 0.2 seconds of frames and
				// released.
				KeyCode key = Enum.Parse<KeyCode>(words[1]);
				Engine.HeldKeys.Add(key);
				Engine.Run(0.2f);
				Engine.HeldKeys.Remove(key);
				break;
			case "background": Engine.ApplicationPause(true); break;
			case "foreground": Engine.ApplicationPause(false); break;
			// Because the line is split on spaces, NAME must be a single word and SCORE an
			// integer.
			case "friend": FB.AddUser(words[1], words[2], int.Parse(words[3])); break;
			case "show": Show(); break;
			default: Console.WriteLine(Usage); break;
		}
	}

	/// <summary>Taps the active, interactable button of that name; false when there is none.</summary>
	public static bool Tap(string name)
	{
		// Objects are matched by name and activity first, and then the first interactable Button
		// among them is kept. A same-named object without a Button, or with a disabled one, is
		// skipped in favour of a later match.
		Button button = Engine.AllObjects().Where(o => o.name == name && o.activeInHierarchy)
			.Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.interactable);
		if (button == null)
		{
			Console.WriteLine("no active button " + name + " to tap");
			return false;
		}
		// Invoke calls the listeners directly, without pointer events, in the order they were
		// added.
		button.onClick.Invoke();
		return true;
	}

	/// <summary>Whether the tile under the player shows the turn plate.</summary>
	public static bool TurnMarkerUnderPlayer()
	{
		// The plate is looked up as a child of the player's current tile. FindChild gives null
		// when the tile has none, and an inactive plate also counts as no marker.
		Transform plate = GameObject.Find("Player").GetComponent<mPlayer>().CurrentTile.transform.FindChild("TurnPlate(Clone)");
		return plate != null && plate.gameObject.activeSelf;
	}

	/// <summary>Whether the player reached its tile heading left.</summary>
	public static bool HeadingLeft()
	{
		return GameObject.Find("Player").GetComponent<mPlayer>().CurrentTile.GetComponent<mTile>().IsDirLeft;
	}

	/// <summary>The shown tile of the path that the object stands on, or null.</summary>
	public static mTile TileUnder(GameObject standing)
	{
		// Vector3.Equals compares components exactly, with no tolerance. So a tile counts only
		// when it is active, has a Step above 0 and sits at the very same position as the object.
		return Engine.AllObjects().Where(o => o.activeInHierarchy).Select(o => o.GetComponent<mTile>())
			.FirstOrDefault(t => t != null && t.Step > 0 && t.transform.position.Equals(standing.transform.position));
	}

	static void Show()
	{
		// The active objects are collected once, so every section of the printout describes the
		// same moment.
		var shown = Engine.AllObjects().Where(o => o.activeInHierarchy).ToList();
		// The && binds tighter than ||, so every Panel object is listed, but a Popup only when it
		// has a parent.
		Console.WriteLine("panels: " + string.Join(" ", shown.Where(o => o.name.StartsWith("Panel") || o.name.StartsWith("Popup") && o.transform.parent != null).Select(o => o.name)));
		foreach (Text text in shown.Select(o => o.GetComponent<Text>()).Where(t => t != null && t.text != ""))
			Console.WriteLine("  " + text.name + ": " + text.text.Replace("\n", " / "));
		// Each image is named by its parent, so the arrow images under LeftButton print as
		// LeftButton.
		foreach (Image image in shown.Select(o => o.GetComponent<Image>()).Where(i => i != null && i.sprite != null))
			Console.WriteLine("  " + image.transform.parent.name + " shows " + image.sprite.name + " " + ((RectTransform)image.transform).sizeDelta.x + "x" + ((RectTransform)image.transform).sizeDelta.y);
		foreach (Slider slider in shown.Select(o => o.GetComponent<Slider>()).Where(s => s != null))
			Console.WriteLine("  " + slider.name + ": " + slider.value + "/" + slider.maxValue);
		foreach (GameObject friend in shown.Where(o => o.name.StartsWith("Friend_")))
		{
			mTile tile = TileUnder(friend);
			Console.WriteLine("  " + friend.name + " stands on " + (tile == null ? "no tile" : "step " + tile.Step));
		}
		// "(off)" marks a button that is not interactable; "(grey)" marks one whose normal color
		// equals Color.gray.
		Console.WriteLine("buttons: " + string.Join(" ", shown.Select(o => o.GetComponent<Button>()).Where(b => b != null)
			.Select(b => b.name + (b.interactable ? "" : "(off)") + (b.colors.normalColor.Equals(Color.gray) ? "(grey)" : ""))));
		// The tile line is printed only outside the IDLE state; both helpers read the player's
		// CurrentTile.
		if (mStage.GameState != mStage.GameStates.IDLE)
			Console.WriteLine("tile under the player: " + (TurnMarkerUnderPlayer() ? "turn marker" : "no turn marker") + ", heading " + (HeadingLeft() ? "left" : "right"));
	}
}
