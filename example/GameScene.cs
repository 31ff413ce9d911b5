// The host's part, which Unity and the game's scene do there: builds the scene's objects, starts games
// as the menu's buttons do and runs the player loop, with typed commands as the player's keys and taps.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class GameScene {

	/// <summary>
	/// Length of one frame in seconds. It is also the default number for a command given without
	/// one, so a bare key word holds the key for a single frame.
	/// </summary>
	public const float frameSeconds = 1f / 60;

	public static MainController game;
	public static GuiController gui;
	public static MenuController menu;
	public static List<GUIText> texts;

	/// <summary>
	/// Command words mapped to the key they hold. Only these seven words act as keys; any other
	/// word not handled below is reported as unknown.
	/// </summary>
	static Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
		{ "right", KeyCode.RightArrow }, { "left", KeyCode.LeftArrow }, { "up", KeyCode.UpArrow },
		{ "down", KeyCode.DownArrow }, { "space", KeyCode.Space }, { "enter", KeyCode.Return }, { "tab", KeyCode.Tab }
	};

	// The scene that Unity would load; the tests build it here too.
	public static void Build () {
		// Destroys every object of an earlier Build and resets the clock, held keys and touches,
		// so a second Build starts from an empty scene at time 0.
		Engine.Clear ();
		// Made before any Text call, since Text appends to it. Its order is the order in which
		// Program prints changed texts.
		texts = new List<GUIText> ();

		GameObject view = new GameObject ();
		view.name = "Main Camera";
		// The stub camera casts each tap ray straight down from this height, so only colliders at
		// or below y 20 can be hit.
		view.transform.position = new Vector3 (0, 20, 0);
		view.transform.Rotate (90, 0, 0);
		view.AddComponent (typeof (Camera));

		// AddComponent runs Awake at once, before the fields below are filled. Start, which the
		// first Engine.Frame calls, sees them all set.
		game = new GameObject ().AddComponent (typeof (MainController)) as MainController;
		game.gameObject.name = "MainController";
		game.planeTrues = new GameObject[11];
		for (int i = 0; i < game.planeTrues.Length; i++)
			game.planeTrues[i] = Placeholder ("way" + i);
		game.activeGameRock = Placeholder ("gameRock");
		game.planeToAnimate = Placeholder ("effect");
		game.pandaliciousGo = Placeholder ("pandalicious");
		game.pandaPref = Placeholder ("panda");
		game.pandaPref.transform.position = new Vector3 (0, -0.3f, 0);
		game.pandaDotPref = Placeholder ("pandaDot");
		game.pandaDotPref.transform.position = new Vector3 (0, 0.559f, -0.9f);
		game.effectSounds = new AudioClip[] { Clip ("effect1"), Clip ("effect2"), Clip ("effect3") };
		game.nextMoveSound = Clip ("nextMove");
		game.rotateSound = Clip ("rotate");
		game.swapSound = Clip ("swap");
		game.gameEndSound = Clip ("gameEnd");
		game.wayMaterial = Paint ("way");
		game.wayMaterialPref = Paint ("wayPref");
		game.wayMaterialPrefHighlighted = Paint ("wayHighlighted");
		game.effectMat = Paint ("effect");
		game.GameRockMaterial = Paint ("gameRock");
		game.GUI_FPS = Text ("FPS", true);
		game.GUI_Path = Text ("Path", true);
		game.GUI_Score = Text ("Score", true);

		GameObject rocks = Placeholder ("SideRocks");
		(rocks.GetComponent (typeof (MeshFilter)) as MeshFilter).sharedMesh = null;
		rocks.transform.position = new Vector3 (0, -0.5f, 0);
		// Its Awake also runs before sideRock and gameRock are set. gameRock is the same object
		// held in activeGameRock, not a copy.
		SideRocksCreator rocksCreator = rocks.AddComponent (typeof (SideRocksCreator)) as SideRocksCreator;
		rocksCreator.sideRock = Placeholder ("sideRock");
		rocksCreator.gameRock = game.activeGameRock;

		GameObject guiObject = new GameObject ();
		guiObject.name = "GuiController";
		// Added before GuiController, whose Awake looks up this AudioSource; in the other order
		// soundSource would stay null.
		guiObject.AddComponent (typeof (AudioSource));
		gui = guiObject.AddComponent (typeof (GuiController)) as GuiController;
		gui.helpText = Text ("Help", false);
		gui.helpText.text = "Right or Up: turn right, Left or Down: turn left, Space or Enter: move, Tab: swap the tile";
		gui.finalScoreText = Text ("FinalScore", false);
		gui.scoreAnimText = Text ("ScoreAnim", false);
		GameObject fade = new GameObject ();
		fade.name = "Fade";
		// Starts hidden. PlayFadeIn shows it, and GuiController.Update raises its alpha until it
		// hides it again.
		fade.active = false;
		gui.fadeTexture = fade.AddComponent (typeof (GUITexture)) as GUITexture;

		menu = new GameObject ().AddComponent (typeof (MenuController)) as MenuController;
		menu.gameObject.name = "MenuController";

		GameObject group = Placeholder ("Decor");
		(group.GetComponent (typeof (MeshFilter)) as MeshFilter).sharedMesh = null;
		group.transform.position = new Vector3 (0, -1, 0);
		// Setting transform.parent keeps world positions, so each child stays at world y 0, which
		// is local y 1 under the group at y -1.
		for (int i = 0; i < 3; i++)
			Placeholder ("decor" + i).transform.parent = group.transform;
		group.AddComponent (typeof (MeshCombiner));

		// Awake tints, so the colour is set before the object turns active.
		GameObject title = Placeholder ("Title");
		title.active = false;
		(title.AddComponent (typeof (TextColor)) as TextColor).color = new Color (1, 0.8f, 0, 1);
		title.active = true;

		GameObject logo = new GameObject ();
		logo.name = "Logo";
		logo.AddComponent (typeof (GUITexture));
		(logo.AddComponent (typeof (iOsTextureSwitcher)) as iOsTextureSwitcher).textureToSwitch = new Texture ();

		new GameObject ().AddComponent (typeof (iPhoneEnabler));
	}

	// A blank stand-in for a model: a named object with a mesh and a renderer, no art.
	public static GameObject Placeholder (string name) {
		// Every placeholder mesh counts 6 vertices, and the stub's CombineMeshes sums counts, so
		// combining three placeholders gives 18. The material carries the object's name.
		GameObject go = new GameObject ();
		go.name = name;
		(go.AddComponent (typeof (MeshFilter)) as MeshFilter).sharedMesh = new Mesh ();
		(go.GetComponent (typeof (MeshFilter)) as MeshFilter).sharedMesh.vertexCount = 6;
		(go.AddComponent (typeof (MeshRenderer)) as MeshRenderer).sharedMaterial = Paint (name);
		return go;
	}

	/// <summary>
	/// The name appears in the sound lines that the stub AudioSource prints.
	/// </summary>
	static AudioClip Clip (string name) {
		AudioClip clip = new AudioClip ();
		clip.name = name;
		return clip;
	}

	static Material Paint (string name) {
		Material material = new Material ();
		material.name = name;
		return material;
	}

	static GUIText Text (string name, bool shown) {
		GameObject go = new GameObject ();
		go.name = name;
		// Set before the GUIText is added. Program prints only texts of active objects, so a
		// hidden text stays silent until it is shown.
		go.active = shown;
		texts.Add (go.AddComponent (typeof (GUIText)) as GUIText);
		return texts[texts.Count - 1];
	}

	// Frames at 60 a second of real time, as the game's clock of key repeats and FPS needs.
	public static void Play (float seconds) {
		Stopwatch clock = Stopwatch.StartNew ();
		// Runs max(1, round(seconds × 60)) frames: 1.2 s gives 72, and 0 or a negative time still
		// gives one frame.
		for (int frame = 1; frame <= Math.Max (1, Math.Round (seconds * 60)); frame++) {
			Engine.Frame (frameSeconds);
			// Frame n is due n × 1000 / 60 ms after the start, in whole ms (frame 1 at 16, frame
			// 60 at 1000). The loop sleeps only when ahead, so after a slow frame the later ones
			// run without sleep until caught up.
			long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
			if (wait > 0)
				Thread.Sleep ((int)wait);
		}
	}

	// Runs one typed command; false stops the game.
	public static bool Command (string line) {
		// Splits on spaces and drops empty entries, so extra spaces are harmless and a blank line
		// does nothing.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		// Seconds of a key or a wait, or the X of a tap
		float number = words.Length > 1 ? float.Parse (words[1], CultureInfo.InvariantCulture) : frameSeconds;
		// The second word is parsed for every command, so one that is not a number throws
		// FormatException even for quit.
		if (words[0] == "quit")
			return false;
		else if (words[0] == "standart")
			game.StartGame ("Standart");
		else if (words[0] == "lux")
			game.StartGame ("Lux");
		else if (words[0] == "wait")
			Play (number);
		else if (words[0] == "tap") {
			// A tap is an ended touch at screen point (x, y), which the stub camera turns into a
			// downward ray at board point (x, z): "tap 1.5 -2" casts from (1.5, 20, -2). A tap
			// without a third word throws IndexOutOfRangeException.
			Touch touch = new Touch ();
			touch.phase = TouchPhase.Ended;
			touch.position = new Vector2 (number, float.Parse (words[2], CultureInfo.InvariantCulture));
			// Present for exactly one frame and then cleared, so the game sees the tap once.
			Input.touches = new Touch[] { touch };
			Play (frameSeconds);
			Input.touches = new Touch[0];
		} else if (keys.ContainsKey (words[0])) {
			// Holds the key for the given seconds, one frame by default: "right 0.5" holds
			// RightArrow for 30 frames. Clear then releases every key, so no key stays held into
			// the next command.
			Input.keysHeld.Add (keys[words[0]]);
			Play (number);
			Input.keysHeld.Clear ();
		} else
			Console.WriteLine ("unknown command: " + words[0]);
		return true;
	}
}
