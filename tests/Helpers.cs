/*
 * Helpers that drive the static engine frame by frame and look inside the game. NewScene gives
 * each test its own prefs file; Key and Tap set an input for one frame and clear it on the next;
 * Field and Set reach private and static fields by reflection, and Tiles, Active and Scene read
 * through Field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

static class Play {

	// A new scene on new prefs, through its first frame.
	public static void NewScene () {
		PlayerPrefs.path = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".json");
		GameScene.Build ();
		Engine.Frame (GameScene.frameSeconds);
	}

	public static void Frames (float seconds) {
		// Sixty frames a second, rounded: 0.6 s is 36 frames and 1.1 s is 66.
		for (int i = 0; i < Math.Round (seconds * 60); i++)
			Engine.Frame (GameScene.frameSeconds);
	}

	// Held for one frame, then let go.
	public static void Key (KeyCode key) {
		Input.keysHeld.Add (key);
		Engine.Frame (GameScene.frameSeconds);
		// Clear lets go of every held key, not only this one.
		Input.keysHeld.Clear ();
		Engine.Frame (GameScene.frameSeconds);
	}

	public static T Field<T> (object owner, string name) {
		// A Type as owner means a static field, read with no instance.
		Type type = owner as Type ?? owner.GetType ();
		FieldInfo f = type.GetField (name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
		return (T)f.GetValue (owner is Type ? null : owner);
	}

	public static void Set (object owner, string name, object value) {
		Type type = owner as Type ?? owner.GetType ();
		type.GetField (name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).SetValue (owner is Type ? null : owner, value);
	}

	public static List<HexagonInfo> Tiles { get { return Field<List<HexagonInfo>> (typeof (MainController), "_stageObjectsInfo"); } }

	public static HexagonInfo Active { get { return Tiles[Field<int> (typeof (MainController), "_curHexagon")]; } }

	public static List<GameObject> Scene { get { return Field<List<GameObject>> (typeof (Engine), "scene"); } }

	public static void Tap (float x, float z) {
		Touch touch = new Touch ();
		touch.phase = TouchPhase.Ended;
		touch.position = new Vector2 (x, z);
		Input.touches = new Touch[] { touch };
		Engine.Frame (GameScene.frameSeconds);
		Input.touches = new Touch[0];
		Engine.Frame (GameScene.frameSeconds);
	}

	// A blank object with a mesh of 6 vertices and a renderer, as the scene's placeholders.
	public static GameObject Piece () {
		return GameScene.Placeholder ("piece");
	}

	// Degrees between two rotations.
	public static double Angle (Quaternion a, Quaternion b) {
		double dot = Math.Abs (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
		// q and -q are the same rotation, hence the absolute dot; the clamp keeps rounding above 1
		// out of Acos. A 60-degree turn gives a dot of about 0.866.
		return 2 * Math.Acos (Math.Min (1, dot)) * 180 / Math.PI;
	}

	// What the action printed: the sounds.
	public static string Output (Action action) {
		TextWriter before = Console.Out;
		StringWriter output = new StringWriter ();
		Console.SetOut (output);
		try {
			action ();
		} finally {
			// The console is restored even if the action throws.
			Console.SetOut (before);
		}
		return output.ToString ();
	}
}
