using UnityEngine;

public class iOsTextureSwitcher : MonoBehaviour {

    public Texture textureToSwitch;

	// Use this for initialization
	void Start () {
        // Replaces the GUITexture image once at start. The object needs a GUITexture.
        gameObject.guiTexture.texture = textureToSwitch;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
