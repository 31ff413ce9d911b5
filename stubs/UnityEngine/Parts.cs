// Part of the plain stand-in for the Unity engine (see Objects.cs): meshes, materials, GUI, sound,
// input, camera, raycasts and PlayerPrefs. A mesh is only its vertex count. The camera looks straight
// down: screen point (x, y) is board point (x, z) under it, and a raycast hits the nearest collider of
// an active object whose position lies within 1 unit of the ray. A sound is a line on standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

	public class Mesh : Object {
		public int vertexCount;

		public void CombineMeshes (CombineInstance[] combine) {
			vertexCount = 0;
			foreach (CombineInstance part in combine)
				vertexCount += part.mesh.vertexCount;
		}
	}

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;

		public Mesh mesh {
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2> ();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2> ();

		public Material () {
		}

		public Material (Material source) {
			name = source.name;
			colors = new Dictionary<string, Color> (source.colors);
			offsets = new Dictionary<string, Vector2> (source.offsets);
			scales = new Dictionary<string, Vector2> (source.scales);
		}

		public Color color {
			get { return GetColor ("_Color"); }
			set { SetColor ("_Color", value); }
		}

		public void SetColor (string property, Color value) {
			colors[property] = value;
		}

		public Color GetColor (string property) {
			Color value;
			colors.TryGetValue (property, out value);
			return value;
		}

		public void SetTextureOffset (string property, Vector2 value) {
			offsets[property] = value;
		}

		public Vector2 GetTextureOffset (string property) {
			Vector2 value;
			offsets.TryGetValue (property, out value);
			return value;
		}

		public void SetTextureScale (string property, Vector2 value) {
			scales[property] = value;
		}

		public Vector2 GetTextureScale (string property) {
			Vector2 value;
			scales.TryGetValue (property, out value);
			return value;
		}
	}

	public class Renderer : Component {
		public Material sharedMaterial;
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		bool ownMaterial;

		// The first use gives the object its own copy of the shared material.
		public Material material {
			get {
				if (!ownMaterial && !(sharedMaterial is null)) {
					sharedMaterial = new Material (sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				ownMaterial = false;
			}
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class Collider : Component {
	}

	public class MeshCollider : Collider {
	}

	public class Texture : Object {
	}

	public class GUIText : Component {
		public string text = "";
	}

	public class GUITexture : Component {
		public Texture texture;
		public Color color;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		// Stands in for the sound device.
		public void PlayOneShot (AudioClip clip, float volumeScale) {
			Console.WriteLine ("sound " + clip.name + " " + volumeScale.ToString (CultureInfo.InvariantCulture));
		}
	}

	public enum KeyCode {
		RightArrow, LeftArrow, UpArrow, DownArrow, Space, Return, Tab
	}

	public enum TouchPhase {
		Began, Ended
	}

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input {
		// Set by the host for each frame.
		public static List<KeyCode> keysHeld = new List<KeyCode> ();
		public static Touch[] touches = new Touch[0];

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch (int index) {
			return touches[index];
		}

		public static bool GetKey (KeyCode key) {
			return keysHeld.Contains (key);
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray (Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit {
		public Collider collider;
	}

	public class Camera : Component {
		// The camera made first.
		public static Camera main {
			get {
				foreach (GameObject go in Engine.scene)
					if (go.GetComponent<Camera> () != null)
						return go.GetComponent<Camera> ();
				return null;
			}
		}

		public Ray ScreenPointToRay (Vector3 position) {
			return new Ray (new Vector3 (position.x, transform.position.y, position.y), new Vector3 (0, -1, 0));
		}
	}

	public static class Physics {
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit ();
			float nearest = distance;
			foreach (GameObject go in Engine.scene) {
				if (!go.active || go.GetComponent<Collider> () == null)
					continue;
				Vector3 p = go.transform.position - ray.origin;
				float along = p.x * ray.direction.x + p.y * ray.direction.y + p.z * ray.direction.z;
				Vector3 off = p - ray.direction * along;
				if (along >= 0 && along <= nearest && off.x * off.x + off.y * off.y + off.z * off.z <= 1) {
					nearest = along;
					hitInfo.collider = go.GetComponent<Collider> ();
				}
			}
			return hitInfo.collider != null;
		}
	}

	// Kept in a file, read on first use and written on each change, so values survive a restart.
	public static class PlayerPrefs {
		static string file = "PlayerPrefs.json";
		static Dictionary<string, string> keys;

		public static string path {
			get { return file; }
			set {
				file = value;
				keys = null;
			}
		}

		static Dictionary<string, string> Keys {
			get {
				if (keys == null)
					keys = File.Exists (file) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (file)) : new Dictionary<string, string> ();
				return keys;
			}
		}

		public static bool HasKey (string key) {
			return Keys.ContainsKey (key);
		}

		public static string GetString (string key) {
			string value;
			return Keys.TryGetValue (key, out value) ? value : "";
		}

		public static void SetString (string key, string value) {
			Keys[key] = value;
			File.WriteAllText (file, JsonSerializer.Serialize (Keys));
		}
	}
}
