/*
 * Checks the parts that play is built on, mostly without playing: the highscores list and its
 * storage, the PlayerPrefsX array helpers, how a HexagonInfo tile and its WayLine records turn,
 * ease and scale, the two mesh combiners, and small scripts on scene objects. Prefs tests point
 * PlayerPrefs at a new file first; tests needing the game's shared objects build a scene, and tile
 * tests make bare tiles from placeholder pieces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The rules that the game's jobs rest on.
public class RulesTests {

	static void NewPrefs () {
		PlayerPrefs.path = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".json");
	}

	[Fact]
	public void HighscoresKeepTheBestTenSortedAndReadThemBack () {
		NewPrefs ();
		HighscoresManager.Initialize ();
		Assert.Equal ("\nYou hadn't played yet.", HighscoresManager.HighscoresInOneLine);
		HighscoresManager.Initialize ();
		Assert.Equal ("\nYou hadn't played yet.", HighscoresManager.HighscoresInOneLine);

		for (int i = 1; i <= 12; i++)
			HighscoresManager.Add (i * 10 % 70);
		int[] best = { 60, 50, 50, 40, 40, 30, 30, 20, 20, 10 };
		Assert.Equal (best, HighscoresManager.HighscoresInfo.Select (line => line.score));
		Assert.StartsWith ("1. ", HighscoresManager.HighscoresInOneLine);
		Assert.EndsWith ("\n10. " + DateTime.Now.ToShortDateString () + " - 10", HighscoresManager.HighscoresInOneLine);

		PlayerPrefs.path = PlayerPrefs.path;
		HighscoresManager.Initialize ();
		Assert.Equal (best, HighscoresManager.HighscoresInfo.Select (line => line.score));
	}

	[Fact]
	public void HighscoresOfEqualScorePutTheEarlierDateFirst () {
		List<HighscoresLine> lines = new List<HighscoresLine> {
			new HighscoresLine (5, new DateTime (2020, 1, 2)), new HighscoresLine (5, new DateTime (2020, 1, 1)), new HighscoresLine (7, new DateTime (2020, 1, 3))
		};
		// Higher score sorts first; of equal scores the earlier date comes first, so the day-1
		// five sits before the day-2 five.
		lines.Sort ();
		Assert.Equal (new int[] { 7, 5, 5 }, lines.Select (line => line.score));
		Assert.Equal (1, lines[1].date.Day);
	}

	[Fact]
	public void PlayerPrefsXArraysRoundTrip () {
		NewPrefs ();
		Assert.True (PlayerPrefsX.SetBoolArray ("bools", true, false));
		Assert.Equal (new bool[] { true, false }, PlayerPrefsX.GetBoolArray ("bools"));
		Assert.True (PlayerPrefsX.SetIntArray ("ints", 3, 14, 0));
		Assert.Equal (new int[] { 3, 14, 0 }, PlayerPrefsX.GetIntArray ("ints"));
		Assert.True (PlayerPrefsX.SetFloatArray ("floats", 1.5f, -2));
		Assert.Equal (new float[] { 1.5f, -2 }, PlayerPrefsX.GetFloatArray ("floats"));
		Assert.True (PlayerPrefsX.SetVector3 ("vector", new Vector3 (1, 2.5f, -3)));
		Assert.Equal (new Vector3 (1, 2.5f, -3), PlayerPrefsX.GetVector3 ("vector"));
		Assert.True (PlayerPrefsX.SetStringArray ("lines", "a b", "c"));
		Assert.Equal (new string[] { "a b", "c" }, PlayerPrefsX.GetStringArray ("lines"));
		Assert.True (PlayerPrefsX.SetStringArray ("csv", ',', "x", "y"));
		Assert.Equal (new string[] { "x", "y" }, PlayerPrefsX.GetStringArray ("csv", ','));
	}

	[Fact]
	public void PlayerPrefsXRefusesEmptyArraysAndGivesDefaultsForMissingKeys () {
		NewPrefs ();
		PlayerPrefsX.SetIntArray ("ints", 1);
		// An empty array is refused with false and leaves the stored value; reading ignores the
		// defaults when the key exists.
		Assert.False (PlayerPrefsX.SetIntArray ("ints", new int[0]));
		Assert.Equal (new int[] { 1 }, PlayerPrefsX.GetIntArray ("ints", 7, 2));
		Assert.False (PlayerPrefsX.SetBoolArray ("bools", new bool[0]));
		Assert.False (PlayerPrefsX.SetFloatArray ("floats", new float[0]));
		Assert.False (PlayerPrefsX.SetStringArray ("lines", new string[0]));
		Assert.False (PlayerPrefs.HasKey ("bools") || PlayerPrefs.HasKey ("floats") || PlayerPrefs.HasKey ("lines"));

		// A missing key reads as empty, or as the default repeated the given count of times.
		Assert.Empty (PlayerPrefsX.GetIntArray ("missing"));
		Assert.Equal (new int[] { 7, 7 }, PlayerPrefsX.GetIntArray ("missing", 7, 2));
		Assert.Equal (new bool[] { true }, PlayerPrefsX.GetBoolArray ("missing", true, 1));
		Assert.Equal (new float[] { 0.5f, 0.5f }, PlayerPrefsX.GetFloatArray ("missing", 0.5f, 2));
		Assert.Equal (new string[] { "-", "-" }, PlayerPrefsX.GetStringArray ("missing", "-", 2));
		Assert.Equal (Vector3.zero, PlayerPrefsX.GetVector3 ("missing"));
	}

	static HexagonInfo Tile (params WayLine[] ways) {
		// Object 0 stands for the tile, then one piece per way, so way i's object sits at index i
		// + 1.
		List<GameObject> objects = new List<GameObject> { Play.Piece () };
		foreach (WayLine way in ways)
			objects.Add (Play.Piece ());
		return new HexagonInfo (ways, objects);
	}

	[Fact]
	public void HexagonTurnsWrapRoundTheSides () {
		WayLine way = new WayLine (5, 0, false, true, 0);
		HexagonInfo tile = Tile (way);
		// Turns add or take one side modulo 6: (5, 0) turns clockwise to (0, 1), then two
		// counter-clockwise turns give (4, 5).
		tile.TurnCW ();
		Assert.Equal (new int[] { 0, 1 }, new int[] { way.x, way.y });
		tile.TurnCCW ();
		tile.TurnCCW ();
		Assert.Equal (new int[] { 4, 5 }, new int[] { way.x, way.y });
	}

	[Fact]
	public void AddRedLineFollowsALineFromEitherEndOrGivesError () {
		Play.NewScene ();
		GameScene.game.StartGame ("Standart");
		HexagonInfo tile = Tile (new WayLine (0, 3, false, true, 0), new WayLine (2, 2, false, true, 1));
		// In these cases the side is matched to a line's x end when the flag is false and its y
		// end when true; the result's x is the opposite end and its y is 0 or 1 as the flag was.
		// Side 0 is no y end and side 4 no end, so both give Error.
		Assert.Equal (new Vector2 (3, 0), tile.AddRedLine (0, false));
		Assert.Equal (new Vector2 (0, 1), tile.AddRedLine (3, true));
		Assert.Equal (new Vector2 (2, 1), tile.AddRedLine (2, true));
		Assert.Equal (new Vector2 (2, 0), tile.AddRedLine (2, false));
		Assert.Equal (MainController.Error, tile.AddRedLine (0, true));
		Assert.Equal (MainController.Error, tile.AddRedLine (4, false));
		// Following way (2, 2) moved its object under the highlight combiner's main object.
		Assert.Same (MainController._waysHighlitedCombine.MainGo.transform, tile.GetAllGameObject ()[2].transform.parent);
	}

	[Fact]
	public void RotateEasesToTheAngleAndStopsAndFinishRotationEndsAtOnce () {
		HexagonInfo tile = Tile (new WayLine (0, 3, false, true, 0));
		Transform line = tile.GetAllGameObject ()[1].transform;
		tile.TurnCW ();
		Assert.True (tile.Rotate ());
		Assert.Equal (7.5, Play.Angle (Quaternion.identity, line.rotation), 0.01);
		int steps = 1;
		while (tile.Rotate ())
			steps++;
		Assert.InRange (steps, 20, 40);
		Assert.Equal (60, Play.Angle (Quaternion.identity, line.rotation), 0.01);
		Assert.Equal (60, Play.Angle (Quaternion.identity, tile.GetTransform ().rotation), 0.01);

		tile.TurnCCW ();
		tile.Rotate ();
		// FinishRotation jumps to the target at once, after which Rotate has nothing left and
		// returns false.
		tile.FinishRotation ();
		Assert.Equal (0, Play.Angle (Quaternion.identity, line.rotation), 0.1);
		Assert.False (tile.Rotate ());
	}

	[Fact]
	public void ScaleItGrowsTheTileOverASecondAndKeepsMirroredLinesMirrored () {
		Play.NewScene ();
		HexagonInfo tile = Tile (new WayLine (0, 3, false, true, 0), new WayLine (1, 2, false, true, 1));
		tile.GetAllGameObject ()[2].transform.localScale = new Vector3 (-1, 1, 1);
		tile.ScaleIt ();
		Play.Frames (0.5f);
		Assert.InRange (tile.GetTransform ().localScale.x, 1.01f, 1.04f);
		Play.Frames (0.6f);
		// After 1.1 s the tile is 1.05 wide and deep and each line is set to 0.07, with the
		// mirrored line's x kept negative.
		Assert.Equal (new Vector3 (1.05f, 1, 1.05f), tile.GetTransform ().localScale);
		Assert.Equal (new Vector3 (0.07f, 1, 0.07f), tile.GetAllGameObject ()[1].transform.localScale);
		Assert.Equal (new Vector3 (-0.07f, 1, 0.07f), tile.GetAllGameObject ()[2].transform.localScale);
	}

	[Fact]
	public void WayLineTurnWrapsAndACopyStandsAlone () {
		WayLine line = new WayLine (4, 5, false, true, 3);
		WayLine copy = line.Copy ();
		// 4 + 3 and 5 + 3 wrap modulo 6 to 1 and 2, while the copy kept 4, 5, texture 3 and sideY.
		line.TurnCW (3);
		Assert.Equal (new int[] { 1, 2 }, new int[] { line.x, line.y });
		Assert.Equal (new int[] { 4, 5, 3 }, new int[] { copy.x, copy.y, copy.textureID });
		Assert.True (copy.sideY);
	}

	[Fact]
	public void ManualMeshCombinerMergesHidesRemovesAndClears () {
		Engine.Clear ();
		ManualMeshCombiner combiner = new ManualMeshCombiner (new Material (), "combiner", new GameObject ());
		Mesh merged = combiner.MainGo.GetComponent<MeshFilter> ().mesh;
		GameObject a = Play.Piece ();
		GameObject b = Play.Piece ();
		// An object without a mesh filter adds nothing and breaks no later call.
		combiner.AddMesh (new GameObject ());
		int first = combiner.AddMesh (a);
		combiner.AddMesh (b);
		// Two pieces of 6 vertices each give 12; each source is hidden and moved under MainGo.
		Assert.Equal (12, merged.vertexCount);
		Assert.False (a.renderer.enabled);
		Assert.Same (combiner.MainGo.transform, a.transform.parent);
		combiner.RemoveMesh (first);
		Assert.Equal (6, merged.vertexCount);
		combiner.Clear ();
		// Clear empties the merged mesh and destroys the pieces, which then compare equal to null.
		Assert.Equal (0, merged.vertexCount);
		Assert.True (a == null && b == null);
	}

	[Fact]
	public void SideRocksAndMeshCombinerMergeTheirChildrenWhereTheyStand () {
		Play.NewScene ();
		GameObject rocks = Play.Scene.First (go => go.name == "SideRocks");
		List<Transform> children = rocks.transform.Cast<Transform> ().ToList ();
		// 24 side rocks and 37 game rocks, 61 pieces of 6 vertices, are merged into one mesh of
		// 366.
		Assert.Equal (24, children.Count (child => child.gameObject.name == "sideRock(Clone)"));
		Assert.Equal (37, children.Count (child => child.gameObject.name == "gameRock(Clone)"));
		Assert.Equal (61 * 6, rocks.GetComponent<MeshFilter> ().mesh.vertexCount);
		Assert.All (children, child => Assert.False (child.GetComponent<MeshRenderer> ().enabled));
		Assert.Equal (Vector3.zero, rocks.transform.position);
		// The parent stays at the origin and each child keeps its place, such as (2·offsetX, 0,
		// 2·offsetZ) or (0, -0.3, 3·offsetZ).
		Assert.Contains (children, child => child.position == new Vector3 (MainController.offsetX * 2, 0, MainController.offsetZ * 2));
		Assert.Contains (children, child => child.position == new Vector3 (0, -0.3f, MainController.offsetZ * 3));

		GameObject group = Play.Scene.First (go => go.GetComponent<MeshCombiner> () != null);
		// The first MeshCombiner object merged three pieces, 18 vertices, and its children all
		// stand at the origin.
		Assert.Equal (3 * 6, group.GetComponent<MeshFilter> ().mesh.vertexCount);
		Assert.All (group.transform.Cast<Transform> (), child => Assert.Equal (Vector3.zero, child.position));
	}

	[Fact]
	public void AnimatedTextureWaitsOnTheLastTileThenPlaysOnceAndGoes () {
		Play.NewScene ();
		GameObject effect = Play.Piece ();
		effect.renderer.material = new Material ();
		AnimatedTexture animation = effect.AddComponent (typeof (AnimatedTexture)) as AnimatedTexture;
		animation.waitASeconds = 0.5f;
		animation.thisAudioClip = new AudioClip ();
		animation.thisAudioClip.name = "pop";
		string sounds = Play.Output (() => Play.Frames (0.4f));
		Material material = effect.renderer.sharedMaterial;
		// At 0.4 s, within the 0.5 s wait, the texture shows a quarter-size frame at offset (0.75,
		// 0) and no sound has played.
		Assert.Equal (new Vector2 (0.75f, 0), material.GetTextureOffset ("_MainTex"));
		Assert.Equal (new Vector2 (0.25f, 0.25f), material.GetTextureScale ("_MainTex"));
		Assert.Equal ("", sounds);

		// Thirty more frames, 0.5 s, bring the offset to (0.75, 0.75); the sound plays once in all
		// and the object is then destroyed.
		sounds = Play.Output (() => Play.Frames (0.15f + 0.35f));
		Assert.Equal (new Vector2 (0.75f, 0.75f), material.GetTextureOffset ("_MainTex"));
		sounds += Play.Output (() => Play.Frames (1.2f));
		Assert.Equal ("sound pop 1", sounds.Trim ());
		Assert.True (effect == null);
	}

	[Fact]
	public void TextColorTintsItsOwnCopyAndTheOtherScriptsActOnTheirObjects () {
		Play.NewScene ();
		Material shared = new Material ();
		Play.Piece ().renderer.sharedMaterial = shared;
		GameObject text = Play.Piece ();
		text.renderer.sharedMaterial = shared;
		// Added while inactive and shown after, TextColor tints its renderer's own material copy
		// red while the shared material keeps red 0.
		text.active = false;
		(text.AddComponent (typeof (TextColor)) as TextColor).color = new Color (1, 0, 0, 1);
		text.active = true;
		Assert.Equal (1, text.renderer.sharedMaterial.GetColor ("_Color").r);
		Assert.Equal (0, shared.GetColor ("_Color").r);

		GameObject logo = new GameObject ();
		logo.AddComponent (typeof (GUITexture));
		Texture texture = new Texture ();
		(logo.AddComponent (typeof (iOsTextureSwitcher)) as iOsTextureSwitcher).textureToSwitch = texture;
		GameObject desktopOnly = new GameObject ();
		desktopOnly.AddComponent (typeof (iPhoneEnabler));
		Engine.Frame (GameScene.frameSeconds);
		// One frame sets the switcher's texture on the GUI texture and turns the enabler's object
		// off.
		Assert.Same (texture, logo.guiTexture.texture);
		Assert.False (desktopOnly.active);
	}
}
