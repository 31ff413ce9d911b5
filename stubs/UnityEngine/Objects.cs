// A plain stand-in for the Unity engine, not Unity: only the members that the game's scripts, the
// iTween replacement and the start call. One scene, held in memory; the host (the start or a test)
// calls Engine.Frame once a frame. Nothing is drawn, no physics is simulated and no sound is made.
// Left out: a parent's rotation and scale are not applied to its children (world position = parent's
// world position + local position), prefabs are ordinary scene objects, and cloning does not remap
// references between the cloned objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	// The host's side of the player loop.
	public static class Engine {
		internal static List<GameObject> scene = new List<GameObject> ();

		// Unloads the scene, as loading another level does.
		public static void Clear () {
			foreach (GameObject go in scene.ToArray ())
				Object.Destroy (go);
			Time.time = 0;
			Input.keysHeld.Clear ();
			Input.touches = new Touch[0];
		}

		// One frame: Start once on each new script of an active object, then Update on each.
		public static void Frame (float seconds) {
			Time.time += seconds;
			List<MonoBehaviour> scripts = new List<MonoBehaviour> ();
			foreach (GameObject go in scene.ToArray ())
				if (go.active)
					foreach (Component c in go.components)
						if (c is MonoBehaviour)
							scripts.Add (c as MonoBehaviour);
			foreach (MonoBehaviour script in scripts)
				if (!script.started && script.Runs ()) {
					script.started = true;
					script.Call ("Start");
				}
			foreach (MonoBehaviour script in scripts)
				if (script.started && script.Runs ())
					script.Call ("Update");
		}
	}

	public class Object {
		public string name;
		internal bool destroyed;

		// A destroyed object equals null, as in Unity.
		public static bool operator == (Object x, Object y) {
			bool xNull = x is null || x.destroyed;
			bool yNull = y is null || y.destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals (x, y);
		}

		public static bool operator != (Object x, Object y) {
			return !(x == y);
		}

		public override bool Equals (object other) {
			return other is Object && this == (other as Object);
		}

		public override int GetHashCode () {
			return base.GetHashCode ();
		}

		public static Object Instantiate (Object original) {
			GameObject copy = Clone (original as GameObject);
			copy.name = original.name + "(Clone)";
			copy.Awaken ();
			return copy;
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = Instantiate (original) as GameObject;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		// Public fields are copied, as Unity copies the serialized fields of a prefab.
		static GameObject Clone (GameObject original) {
			GameObject copy = new GameObject ();
			copy.name = original.name;
			copy.isActive = original.isActive;
			copy.transform.localPosition = original.transform.position;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.rotation = original.transform.rotation;
			foreach (Component c in original.components) {
				Component n = Activator.CreateInstance (c.GetType (), true) as Component;
				foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance))
					f.SetValue (n, f.GetValue (c));
				n.gameObject = copy;
				copy.components.Add (n);
			}
			foreach (Transform child in original.transform) {
				GameObject c = Clone (child.gameObject);
				c.transform.parent = copy.transform;
				c.transform.localPosition = child.localPosition;
			}
			return copy;
		}

		// Takes an object, with its children, out of the scene at once, or a component off its object.
		public static void Destroy (Object obj) {
			if (obj is GameObject) {
				GameObject go = obj as GameObject;
				if (!(go.transform.parentTransform is null))
					go.transform.parentTransform.children.Remove (go.transform);
				Remove (go);
			} else if (obj is Component) {
				(obj as Component).gameObject.components.Remove (obj as Component);
				obj.destroyed = true;
			}
		}

		static void Remove (GameObject go) {
			go.destroyed = go.transform.destroyed = true;
			Engine.scene.Remove (go);
			foreach (Component c in go.components)
				c.destroyed = true;
			foreach (Transform child in go.transform)
				Remove (child.gameObject);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool isActive = true;
		public Transform transform;

		public GameObject () {
			transform = new Transform ();
			transform.gameObject = this;
			Engine.scene.Add (this);
		}

		// The object's own flag, as in Unity 3; scripts of an inactive object wake when it turns active.
		public bool active {
			get { return isActive; }
			set {
				isActive = value;
				Awaken ();
			}
		}

		public void SetActiveRecursively (bool state) {
			active = state;
			foreach (Transform child in transform)
				child.gameObject.SetActiveRecursively (state);
		}

		public Component AddComponent (Type type) {
			Component c = Activator.CreateInstance (type, true) as Component;
			c.gameObject = this;
			components.Add (c);
			Awaken ();
			return c;
		}

		internal void Awaken () {
			if (!isActive)
				return;
			foreach (Component c in components.ToArray ()) {
				MonoBehaviour script = c as MonoBehaviour;
				if (script != null && !script.awoken) {
					script.awoken = true;
					script.Call ("Awake");
				}
			}
			foreach (Transform child in transform)
				child.gameObject.Awaken ();
		}

		public Component GetComponent (Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType (c))
					return c;
			return null;
		}

		public T GetComponent<T> () where T : Component {
			return GetComponent (typeof (T)) as T;
		}

		// Calls the method on each script of the object that has it; none need have it.
		public void SendMessage (string methodName, SendMessageOptions options) {
			foreach (Component c in components.ToArray ())
				if (c is MonoBehaviour)
					(c as MonoBehaviour).Call (methodName);
		}

		public Renderer renderer { get { return GetComponent<Renderer> (); } }

		public GUITexture guiTexture { get { return GetComponent<GUITexture> (); } }
	}

	public enum SendMessageOptions {
		DontRequireReceiver
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public Renderer renderer { get { return gameObject.renderer; } }

		public Component GetComponent (Type type) {
			return gameObject.GetComponent (type);
		}

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}

		// The object's own components first, then its children's; active objects only.
		public Component[] GetComponentsInChildren (Type type) {
			List<Component> found = new List<Component> ();
			Collect (gameObject, type, found);
			return found.ToArray ();
		}

		static void Collect (GameObject go, Type type, List<Component> found) {
			if (!go.active)
				return;
			foreach (Component c in go.components)
				if (type.IsInstanceOfType (c))
					found.Add (c);
			foreach (Transform child in go.transform)
				Collect (child.gameObject, type, found);
		}
	}

	public class MonoBehaviour : Component {
		internal bool awoken;
		internal bool started;

		internal bool Runs () {
			return !destroyed && gameObject.active;
		}

		// Private methods too, as the engine finds them.
		internal void Call (string method) {
			MethodInfo m = GetType ().GetMethod (method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (m != null)
				m.Invoke (this, null);
		}
	}

	public class Transform : Component, IEnumerable {
		internal Vector3 localPosition;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position {
			get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform is null ? value : value - parentTransform.position; }
		}

		// Keeps the world position, as Unity does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				if (!(parentTransform is null))
					parentTransform.children.Remove (this);
				parentTransform = value;
				if (!(value is null))
					value.children.Add (this);
				position = world;
			}
		}

		// About the object's own axes.
		public void Rotate (float x, float y, float z) {
			rotation = rotation * Quaternion.Euler (x, y, z);
		}

		// Along the world axes.
		public void Translate (float x, float y, float z) {
			position = position + new Vector3 (x, y, z);
		}

		public Matrix4x4 localToWorldMatrix { get { return new Matrix4x4 (); } }

		// Over a copy, so a loop may destroy children.
		public IEnumerator GetEnumerator () {
			return children.ToArray ().GetEnumerator ();
		}
	}
}
