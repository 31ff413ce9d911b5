/*
 * Plays the game end to end in the built scene: each test calls Play.NewScene, which points the
 * prefs at a fresh file, then starts a mode with StartGame and feeds keys, taps, commands or
 * frames through the Play helpers. Checks read the controller's private and static fields by
 * reflection, its GUI texts, and the sound lines it prints to the console. The static flags
 * CanUpdate and StopGame carry state from frame to frame, so loops test them to learn when a path
 * has ended. Games differ from start to start, so some tests replay whole games until the case
 * they need turns up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The game's jobs, played in the scene that the start builds.
public class GameTests {

	static MainController game { get { return GameScene.game; } }

	[Fact]
	public void FirstLaunchStoresTheBestScoreAndALaterLaunchReadsIt () {
		Play.NewScene ();
		Assert.True (MainController.FirstTimeEverStart);
		// A missing key reads as an empty array, so these one-entry values show that the first
		// start wrote a best score of 0 and an empty highscores string.
		Assert.Equal (new int[] { 0 }, PlayerPrefsX.GetIntArray ("BestScore"));
		Assert.Equal (new string[] { "" }, PlayerPrefsX.GetStringArray ("HighscoresPandaStr"));

		PlayerPrefsX.SetIntArray ("BestScore", 42);
		// A restart reads the prefs file anew.
		PlayerPrefs.path = PlayerPrefs.path;
		GameScene.Build ();
		Engine.Frame (GameScene.frameSeconds);
		game.StartGame ("Standart");
		// The second build found the stored value: the flag is off, the best shows 42, and the
		// help text that a first launch shows stays hidden.
		Assert.False (MainController.FirstTimeEverStart);
		Assert.Equal ("Best 42", game.GUI_Path.text);
		Assert.False (GameScene.gui.helpText.gameObject.active);
	}

	[Fact]
	public void StandartGameStartsBelowTheCentreWithAHiddenSwapTile () {
		Play.NewScene ();
		game.StartGame ("Standart");
		Vector3 first = Play.Active.GetPosition ();
		// Standart puts the first tile at x 0 and one row below the centre, at z of minus offsetZ;
		// y is left unchecked.
		Assert.Equal (new Vector3 (0, first.y, -MainController.offsetZ), first);
		HexagonInfo swap = Play.Field<HexagonInfo> (typeof (MainController), "_swapHex");
		Assert.Equal (first, swap.GetPosition ());
		Assert.All (swap.GetAllGameObject (), go => Assert.False (go.active));
		Assert.Equal ("Score 0", game.GUI_Score.text);
		Assert.Equal ("Best 0", game.GUI_Path.text);
		Assert.True (GameScene.gui.helpText.gameObject.active);
	}

	[Fact]
	public void LuxGameStartsInTheCornerAndMakesThePandasOnce () {
		Play.NewScene ();
		game.StartGame ("Lux");
		Vector3 first = Play.Active.GetPosition ();
		Assert.Equal (new Vector3 (MainController.offsetX * 1.5f, first.y, MainController.offsetZ * 1.5f), first);
		// A second Lux start reuses the pandas: the clone count stays 2 and the prefab itself
		// stays inactive.
		game.StartGame ("Lux");
		Assert.Equal (2, Play.Scene.Count (go => go.name == "panda(Clone)"));
		Assert.False (game.pandaPref.active);
	}

	[Fact]
	public void StandartAfterLuxPutsThePandaDotBackWhereTheSceneHadIt () {
		Play.NewScene ();
		Vector3 dot = game.pandaDotPref.transform.position;
		game.StartGame ("Standart");
		Assert.Equal (dot, game.pandaDotPref.transform.position);
		game.StartGame ("Lux");
		game.StartGame ("Lux");
		Assert.NotEqual (dot, game.pandaDotPref.transform.position);
		game.StartGame ("Standart");
		Assert.Equal (dot, game.pandaDotPref.transform.position);
	}

	[Fact]
	public void TurnKeysTurnTheLinesOneSideAndTheObjectsSixtyDegrees () {
		Play.NewScene ();
		game.StartGame ("Standart");
		WayLine[] ways = Play.Field<WayLine[]> (Play.Active, "_ways");
		// x is the side a line starts on; object 1 is the first line's own object.
		int[] sides = ways.Select (w => w.x).ToArray ();
		GameObject line = Play.Active.GetAllGameObject ()[1];
		Quaternion start = line.transform.rotation;

		// Up turns every start one side round, modulo 6, so 5 becomes 0, and Left undoes it; the
		// object eases there over frames, so its 60 degrees are checked a second later.
		Assert.Contains ("sound rotate 1", Play.Output (() => Play.Key (KeyCode.UpArrow)));
		Assert.Equal (sides.Select (x => (x + 1) % 6), ways.Select (w => w.x));
		Play.Frames (1);
		Assert.Equal (60, Play.Angle (start, line.transform.rotation), 0.1);

		Assert.Contains ("sound rotate 1", Play.Output (() => Play.Key (KeyCode.LeftArrow)));
		Assert.Equal (sides, ways.Select (w => w.x));
		Play.Frames (1);
		Assert.Equal (0, Play.Angle (start, line.transform.rotation), 0.1);
	}

	[Fact]
	public void AHeldTurnKeyRepeatsEveryFourHundredMilliseconds () {
		Play.NewScene ();
		game.StartGame ("Standart");
		string sounds = Play.Output (() => {
			Input.keysHeld.Add (KeyCode.RightArrow);
			GameScene.Play (1);
		});
		// A second held gives the first turn and repeats at 400 ms; the range 2 to 4 leaves slack
		// for where the frames fall.
		Assert.InRange (Regex.Matches (sounds, "sound rotate").Count, 2, 4);
	}

	[Fact]
	public void SpaceAndEnterMoveThePathOnAndRaiseTheScore () {
		Play.NewScene ();
		game.StartGame ("Standart");
		foreach (KeyCode key in new KeyCode[] { KeyCode.Space, KeyCode.Return }) {
			if (!MainController.CanUpdate)
				break;
			Play.Frames (0.6f);
			int score = game._score;
			int tiles = Play.Tiles.Count;
			Vector3 from = Play.Active.GetPosition ();
			Play.Output (() => Play.Key (key));
			Assert.True (game._score > score);
			Assert.Equal ("Score " + game._score, game.GUI_Score.text);
			Assert.True (!MainController.CanUpdate || Play.Tiles.Count > tiles);
			Vector3 step = Play.Active.GetPosition () - from;
			// A score rise of exactly 1 is a move with no chain, so the new active tile is one
			// neighbour away: offsetZ apart in the x-z plane, within 0.05.
			if (MainController.CanUpdate && game._score == score + 1)
				Assert.Equal (MainController.offsetZ, Math.Sqrt (step.x * step.x + step.z * step.z), 0.05);
		}
	}

	[Fact]
	public void ATapOnTheActiveTileMakesAMoveAndATapElsewhereNone () {
		Play.NewScene ();
		game.StartGame ("Standart");
		Play.Frames (0.6f);
		// A touch position is read as world x and z, and this corner spot is away from the first
		// tile, so no move is made.
		Play.Tap (-MainController.offsetX * 1.5f, MainController.offsetZ * 1.5f);
		Assert.Equal (0, game._score);
		Vector3 tile = Play.Active.GetPosition ();
		Play.Output (() => Play.Tap (tile.x, tile.z));
		Assert.True (game._score > 0);
	}

	[Fact]
	public void TabSwapsTheTilesAfterItsAnimationAndInputWaits () {
		Play.NewScene ();
		game.StartGame ("Standart");
		Play.Frames (0.6f);
		HexagonInfo active = Play.Active;
		HexagonInfo swap = Play.Field<HexagonInfo> (typeof (MainController), "_swapHex");
		Assert.Contains ("sound swap 1", Play.Output (() => Play.Key (KeyCode.Tab)));
		// Tab starts the swap and sets StopGame, so the Space pressed during it is ignored.
		Assert.True (MainController.StopGame);
		Play.Key (KeyCode.Space);
		Assert.Equal (0, game._score);
		Play.Frames (1.1f);
		Assert.Same (swap, Play.Active);
		Assert.Same (active, Play.Field<HexagonInfo> (typeof (MainController), "_swapHex"));
		Assert.True (swap.GetAllGameObject ()[0].active);
		Assert.False (active.GetAllGameObject ()[0].active);
		Assert.False (MainController.StopGame);
	}

	[Fact]
	public void AMoveCountsDownMovesLeftAndTheLastStopsTheNext () {
		Play.NewScene ();
		// Each try grants a single move; a try whose move ends the path is replayed with a new
		// game until the path stays open.
		do {
			game.StartGame ("Standart");
			GameScene.menu.movesLeft = 1;
			Play.Frames (0.6f);
			Play.Output (() => Play.Key (KeyCode.Space));
		} while (!MainController.CanUpdate);
		int score = game._score;
		Assert.True (score > 0);
		Play.Frames (0.6f);
		Play.Key (KeyCode.Space);
		Assert.Equal (score, game._score);
	}

	// Chains are common enough that a few hundred games bring one of four links or more.
	[Fact]
	public void AChainScoresMoreForEachPlacedTileAndALongOneShowsTheEffectOnce () {
		Play.NewScene ();
		bool longChain = false;
		for (int round = 0; round < 2000 && !longChain; round++) {
			game.StartGame ("Standart");
			while (MainController.CanUpdate) {
				Play.Output (() => Play.Frames (2.1f));
				int score = game._score;
				List<GameObject> before = Play.Scene.ToList ();
				Play.Output (() => Play.Key (KeyCode.Space));
				List<GameObject> made = Play.Scene.Except (before).ToList ();
				// Objects new to the scene after the key belong to this move, and each one with an
				// AnimatedTexture is one chain link.
				int links = made.Count (go => go.GetComponent<AnimatedTexture> () != null);
				if (MainController.CanUpdate)
					Assert.Equal ((links + 1) * (links + 2) / 2, game._score - score);
				foreach (GameObject effect in made.Where (go => go.GetComponent<AnimatedTexture> () != null))
					Assert.Contains (Play.Tiles, tile => Math.Abs (tile.GetPosition ().x - effect.transform.position.x) < 0.01f && Math.Abs (tile.GetPosition ().z - effect.transform.position.z) < 0.01f);
				// Over three links make exactly one PandaliciousScript object and show the fade
				// texture; fewer make none.
				Assert.Equal (links > 3 ? 1 : 0, made.Count (go => go.GetComponent<PandaliciousScript> () != null));
				if (links > 3)
					Assert.True (GameScene.gui.fadeTexture.gameObject.active);
				longChain |= links > 3;
			}
		}
		Assert.True (longChain);
	}

	[Fact]
	public void TheLongChainEffectIsGoneAfterItsTime () {
		Play.NewScene ();
		GameObject effect = game.CreatePandaliciousEffect ();
		Play.Frames (1.5f);
		Assert.True (effect != null);
		Play.Frames (1);
		Assert.True (effect == null);
	}

	// As the start plays it: a game of space keys until the path ends, then a second.
	[Fact]
	public void GameOverShowsTheFinalScoreKeepsTheBestAndAddsToTheTopTen () {
		Play.NewScene ();
		int[] scores = new int[2];
		for (int round = 0; round < 2; round++) {
			GameScene.Command ("standart");
			while (MainController.CanUpdate) {
				Play.Output (() => Play.Frames (0.6f));
				int score = game._score;
				Play.Output (() => GameScene.Command ("space"));
				Assert.True (game._score > score);
			}
			scores[round] = game._score;
			// One more short wait brings up the game-over screen, with the final score followed by
			// the top-ten list.
			Play.Output (() => Play.Frames (0.1f));
			Assert.True (MainController.StopGame);
			Assert.False (GameScene.gui.helpText.gameObject.active);
			Assert.StartsWith ("Final score " + game._score + "\n1. ", GameScene.gui.finalScoreText.text);
			Assert.Contains (" - " + game._score, GameScene.gui.finalScoreText.text);
		}
		Assert.Equal (scores.Max (), PlayerPrefsX.GetIntArray ("BestScore")[0]);
		Assert.Equal (scores.OrderByDescending (s => s), HighscoresManager.HighscoresInfo.Select (line => line.score));
		GameScene.Command ("standart");
		Play.Frames (0.1f);
		Assert.False (GameScene.gui.finalScoreText.gameObject.active);
	}

	[Fact]
	public void ThePathEndsOffTheBoardOrBackAtTheCentreOfAStandartGame () {
		Play.NewScene ();
		MethodInfo check = typeof (MainController).GetMethod ("CheckNextHexagon", BindingFlags.NonPublic | BindingFlags.Instance);
		// CheckNextHexagon is private; it takes a board x and z as a Vector2 and returns a code.
		Func<float, float, int> next = (x, z) => (int)check.Invoke (game, new object[] { new Vector2 (x, z) });
		float dx = MainController.offsetX;
		float dz = MainController.offsetZ;
		game.StartGame ("Standart");
		// In a fresh Standart game the first tile's spot gives 1 and a neighbour gives 0, while
		// the centre and spots far out, such as (2·offsetX, 0) or (0, 4·offsetZ), give 2; in Lux
		// the centre gives 0.
		Assert.Equal (1, next (0, -dz));
		Assert.Equal (0, next (dx / 2, -dz * 1.5f));
		Assert.Equal (2, next (0, 0));
		Assert.Equal (2, next (dx * 2, 0));
		Assert.Equal (2, next (0, dz * 4));
		Assert.Equal (2, next (dx * 1.5f, dz * 2.5f));
		Assert.Equal (2, next (dx, dz * 3));
		Assert.Equal (2, next (dx / 2, dz * 3.5f));
		game.StartGame ("Lux");
		Assert.Equal (0, next (0, 0));
	}

	[Fact]
	public void TheFpsTextCountsTheFramesOfASecond () {
		Play.NewScene ();
		GameScene.Play (2.2f);
		Match fps = Regex.Match (game.GUI_FPS.text, "^FPS (\\d+)$");
		Assert.True (fps.Success);
		Assert.InRange (int.Parse (fps.Groups[1].Value), 30, 61);
	}
}
