using UnityEngine;

public class iPhoneEnabler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Deactivates the object on its first Update. After that, Update no longer runs.
        gameObject.active = false;
	}
}
