// Part of the plain stand-in for the Unity engine (see Objects.cs): its value types, time, random
// numbers and log. Matrix4x4 carries nothing, since nothing is drawn.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;

		public static readonly Vector2 zero = new Vector2 (0, 0);

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		// Unity allows a small difference.
		public static bool operator == (Vector2 a, Vector2 b) {
			return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 9.99999944E-11f;
		}

		public static bool operator != (Vector2 a, Vector2 b) {
			return !(a == b);
		}

		public override bool Equals (object other) {
			return other is Vector2 && this == (Vector2)other;
		}

		public override int GetHashCode () {
			return x.GetHashCode () ^ y.GetHashCode ();
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public static readonly Vector3 zero = new Vector3 (0, 0, 0);
		public static readonly Vector3 one = new Vector3 (1, 1, 1);
		public static readonly Vector3 up = new Vector3 (0, 1, 0);

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3 (float x, float y) : this (x, y, 0) {
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		// Unity allows a small difference.
		public static bool operator == (Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
		}

		public static bool operator != (Vector3 a, Vector3 b) {
			return !(a == b);
		}

		public override bool Equals (object other) {
			return other is Vector3 && this == (Vector3)other;
		}

		public override int GetHashCode () {
			return x.GetHashCode () ^ y.GetHashCode () ^ z.GetHashCode ();
		}

		public override string ToString () {
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public static readonly Quaternion identity = new Quaternion (0, 0, 0, 1);

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// Degrees; Unity turns about z, then x, then y.
		public static Quaternion Euler (float x, float y, float z) {
			return Axis (0, 1, 0, y) * Axis (1, 0, 0, x) * Axis (0, 0, 1, z);
		}

		static Quaternion Axis (float x, float y, float z, float degrees) {
			double half = degrees * Math.PI / 360;
			float s = (float)Math.Sin (half);
			return new Quaternion (x * s, y * s, z * s, (float)Math.Cos (half));
		}
	}

	public struct Matrix4x4 {
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	/// <summary>
	/// Only Abs, of all the functions in Unity's Mathf.
	/// </summary>
	public static class Mathf {
		public static float Abs (float f) {
			return Math.Abs (f);
		}
	}

	/// <summary>
	/// Only the int Range. Unity also has a float Range that includes its maximum, and seeding;
	/// neither is here.
	/// </summary>
	public static class Random {
		static System.Random generator = new System.Random ();

		// The maximum is excluded, as in Unity.
		public static int Range (int min, int max) {
			return generator.Next (min, max);
		}
	}

	public static class Time {
		// Advanced by Engine.Frame.
		public static float time { get; internal set; }
	}

	public static class Debug {
		// To the log, not the game's output.
		public static void Log (object message) {
			Console.Error.WriteLine (message);
		}
	}
}
