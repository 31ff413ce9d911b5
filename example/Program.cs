// The start: builds the scene, then reads one command a line and prints what the player would see.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Program {

	static Dictionary<GUIText, string> shown = new Dictionary<GUIText, string> ();

	static void Main () {
		GameScene.Build ();
		GameScene.Play (GameScene.frameSeconds);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			if (!GameScene.Command (line))
				break;
			PrintTexts ();
			// Until the animations have settled
			GameScene.Play (1.2f);
			PrintTexts ();
			foreach (Transform child in GameScene.game.transform)
				if (child.gameObject.name == "activeHex")
					Console.WriteLine ("active tile at " + child.position);
		}
	}

	// The texts on screen that changed.
	static void PrintTexts () {
		foreach (GUIText text in GameScene.texts) {
			if (!text.gameObject.active || text.text == "")
				shown.Remove (text);
			else if (!shown.ContainsKey (text) || shown[text] != text.text) {
				shown[text] = text.text;
				Console.WriteLine (text.text);
			}
		}
	}
}
