using UnityEngine;

public class PandaliciousScript : MonoBehaviour {

	public float showSeconds = 2f;

	private float startTime;

	void Start () {
		startTime = Time.time;
	}

	// Removes its own object once shown, as AnimatedTexture does
	void Update () {
		if (startTime + showSeconds < Time.time)
			Destroy (gameObject);
	}
}
