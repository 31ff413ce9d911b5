// A small replacement of the iTween tweening library, written from the game's calls: Hash and a
// linear ScaleTo over engine time. A component on the target does the work each frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	Vector3 from;
	Vector3 to;
	float startTime;
	float time;
	string oncomplete;
	GameObject oncompletetarget;

	// Key, value, key, value ...
	public static Hashtable Hash (params object[] args) {
		Hashtable table = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	// Scales x, y and z where given, the others kept, then calls oncomplete on its target.
	public static void ScaleTo (GameObject target, Hashtable args) {
		iTween tween = target.AddComponent (typeof (iTween)) as iTween;
		tween.from = target.transform.localScale;
		tween.to = new Vector3 (Get (args, "x", tween.from.x), Get (args, "y", tween.from.y), Get (args, "z", tween.from.z));
		tween.time = Get (args, "time", 1);
		tween.startTime = Time.time;
		tween.oncomplete = args["oncomplete"] as string;
		tween.oncompletetarget = args.ContainsKey ("oncompletetarget") ? args["oncompletetarget"] as GameObject : target;
	}

	static float Get (Hashtable args, string key, float otherwise) {
		return args.ContainsKey (key) ? Convert.ToSingle (args[key]) : otherwise;
	}

	void Update () {
		float done = (Time.time - startTime) / time;
		if (done < 1) {
			transform.localScale = from + (to - from) * done;
			return;
		}
		transform.localScale = to;
		Destroy (this);
		if (oncomplete != null)
			oncompletetarget.SendMessage (oncomplete, SendMessageOptions.DontRequireReceiver);
	}
}
