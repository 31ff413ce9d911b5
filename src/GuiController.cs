/*
 * Shows and hides the help text, the final score, a "+score" popup and a fade-in. Other scripts
 * reach them through static calls that go to the one instance set in Awake. Update then refreshes
 * the score text, hides the popup and raises the fade's alpha each frame.
 */
using UnityEngine;

public class GuiController : MonoBehaviour {

	public static AudioSource soundSource;
	// Volume bar from 0 to 10; a float, so soundBar / 10 is the volume
	public static float soundBar = 10;

	public GUIText helpText;
	public GUIText finalScoreText;
	public GUIText scoreAnimText;
	public GUITexture fadeTexture;

	public float scoreAnimSeconds = 1f;
	public float fadeInSeconds = 1f;

	private static GuiController instance;
	private int finalScore;
	private float scoreAnimStart;
	private float fadeStart;

	void Awake () {
		// The latest Awake wins. Every static method goes through this instance, so calling one
		// before any Awake throws NullReferenceException.
		instance = this;
		soundSource = GetComponent (typeof (AudioSource)) as AudioSource;
	}

	public static void ShowHelp () {
		instance.helpText.gameObject.active = true;
	}

	public static void ShowFinalScore (int score) {
		instance.helpText.gameObject.active = false;
		instance.finalScore = score;
		instance.finalScoreText.gameObject.active = true;
	}

	public static void AddScoreAnim (int score, Vector2 pos) {
		instance.scoreAnimText.text = "+" + score;
		// Keeps the text's own height and puts the 2D point's x and y on x and z.
		instance.scoreAnimText.transform.position = new Vector3 (pos.x, instance.scoreAnimText.transform.position.y, pos.y);
		instance.scoreAnimText.gameObject.active = true;
		instance.scoreAnimStart = Time.time;
	}

	public static void PlayFadeIn () {
		instance.fadeTexture.gameObject.active = true;
		instance.fadeStart = Time.time;
	}

	void Update () {
		// The table is read here, since MainController adds this game to it after ShowFinalScore
		if (finalScoreText.gameObject.active)
			finalScoreText.text = "Final score " + finalScore + "\n" + HighscoresManager.HighscoresInOneLine;
		// A new game has started
		if (MainController.CanUpdate)
			finalScoreText.gameObject.active = false;

		// Hides the popup scoreAnimSeconds after AddScoreAnim: shown at time 5 with 1 s, it is
		// hidden by the first frame after 6.
		if (scoreAnimStart + scoreAnimSeconds < Time.time)
			scoreAnimText.gameObject.active = false;

		if (fadeTexture.gameObject.active) {
			Color faded = fadeTexture.color;
			// Alpha grows linearly, so 0.25 s into a 1 s fade gives 0.25. Once alpha passes 1 the
			// texture hides, keeping that last alpha.
			faded.a = (Time.time - fadeStart) / fadeInSeconds;
			fadeTexture.color = faded;
			if (faded.a > 1)
				fadeTexture.gameObject.active = false;
		}
	}
}
