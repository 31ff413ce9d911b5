/*
 * Stores arrays and Vector3 values in PlayerPrefs as single strings and reads them back. Setters
 * join the elements with a separator. They return false for an empty array or when PlayerPrefs
 * throws. Getters split the stored string, convert each piece, and return an empty array when the
 * key is absent. The default overloads instead return an array of the requested size filled with
 * the given value.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// Extends PlayerPrefs by adding support for Vector3 and arrays of bool, int, float and string.
/// Number and bool arrays are joined with the separator |, string arrays with a newline or a given separator.
/// Be carefull when using these functions to retrieve non-array values that were stored as an array
/// as you won't get the desired value.
/// </summary>
public static class PlayerPrefsX
{
	#region Vector3 Getters/Setters
	public static bool SetVector3(string key, Vector3 vector)
	{
		return PlayerPrefsX.SetFloatArray(key, new float[] { vector.x, vector.y, vector.z });
	}
	
	public static Vector3 GetVector3(string key)
	{
		float[] vectorArray = PlayerPrefsX.GetFloatArray(key);
		// Anything stored with fewer than three elements, including a missing key, reads back as
		// zero.
		if (vectorArray.Length < 3) return Vector3.zero;
		
		return new Vector3(vectorArray[0], vectorArray[1], vectorArray[2]);
	}
	#endregion
	
	#region bool[] Getters/Setters
	public static bool SetBoolArray(string key, params bool[] boolArray)
	{
		// Nothing is written for an empty array, so any existing value under the key stays.
		if (boolArray.Length == 0) return false;
		
		StringBuilder stringBuilder = new StringBuilder();
		// The last element is appended after the loop so there is no trailing separator: {true,
		// false} becomes "True|False".
		for (int index=0; index<boolArray.Length-1; ++index)
		{
			stringBuilder.Append(boolArray[index]).Append("|");
		}
		stringBuilder.Append(boolArray[boolArray.Length-1]);
		
		try
		{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch
		{
			return false;
		}
		
		return true;
	}
	
	public static bool[] GetBoolArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// "|"[0] is the character '|'; Convert throws on any piece that is not a boolean.
			string[] stringArray = PlayerPrefs.GetString(key).Split("|"[0]);
			bool[] boolArray = new bool[stringArray.Length];
			for (int index=0; index<stringArray.Length; ++index)
			{
				boolArray[index] = Convert.ToBoolean(stringArray[index]);
			}
			return boolArray;
		}
		else
			return new bool[0];
	}
	
	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// A stored value wins even when its length differs from defaultSize.
			return PlayerPrefsX.GetBoolArray(key);
		}
		else
		{
			bool[] boolArray = new bool[defaultSize];
			for (int index=0; index<defaultSize; ++index)
				boolArray[index] = defaultValue;
			return boolArray;
		}
	}
	#endregion
	
	#region Int[] Getters/Setters
	public static bool SetIntArray(string key, params int[] intArray)
	{
		if (intArray.Length == 0) return false;
		
		StringBuilder stringBuilder = new StringBuilder();
		for (int index=0; index<intArray.Length-1; ++index)
		{
			stringBuilder.Append(intArray[index]).Append("|");
		}
		stringBuilder.Append(intArray[intArray.Length-1]);
		
		try
		{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch
		{
			return false;
		}
		
		return true;
	}
	
	public static int[] GetIntArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// Every piece must be an integer or Convert.ToInt32 throws; a stored "0" reads back as
			// {0}.
			string[] stringArray = PlayerPrefs.GetString(key).Split("|"[0]);
			int[] intArray = new int[stringArray.Length];
			for (int index=0; index<stringArray.Length; ++index)
			{
				intArray[index] = Convert.ToInt32(stringArray[index]);
			}
			return intArray;
		}
		else
			return new int[0];
	}
	
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefsX.GetIntArray(key);
		}
		else
		{
			int[] intArray = new int[defaultSize];
			for (int index=0; index<defaultSize; ++index)
				intArray[index] = defaultValue;
			return intArray;
		}
	}
	#endregion
	
	#region float[] Getters/Setters
	public static bool SetFloatArray(string key, params float[] floatArray)
	{
		if (floatArray.Length == 0) return false;
		
		StringBuilder stringBuilder = new StringBuilder();
		for (int index=0; index<floatArray.Length-1; ++index)
		{
			stringBuilder.Append(floatArray[index]).Append("|");
		}
		stringBuilder.Append(floatArray[floatArray.Length-1]);
		
		try
		{
			PlayerPrefs.SetString(key, stringBuilder.ToString());
		}
		catch
		{
			return false;
		}
		
		return true;
	}
	
	public static float[] GetFloatArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			string[] stringArray = PlayerPrefs.GetString(key).Split("|"[0]);
			float[] floatArray = new float[stringArray.Length];
			for (int index=0; index<stringArray.Length; ++index)
			{
				// The text is written by StringBuilder and parsed by Convert with the current
				// culture's number format.
				floatArray[index] = Convert.ToSingle(stringArray[index]);
			}
			return floatArray;
		}
		else
			return new float[0];
	}
	
	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefsX.GetFloatArray(key);
		}
		else
		{
			float[] floatArray = new float[defaultSize];
			for (int index=0; index<defaultSize; ++index)
				floatArray[index] = defaultValue;
			return floatArray;
		}
	}
	#endregion
	
	#region string[] Getters/Setters
	public static bool SetStringArray(string key, char separator, params string[] stringArray)
	{
		if (stringArray.Length == 0) return false;
		
		try
		{
			// An element that contains the separator splits into extra elements when it is read
			// back.
			PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
		}
		catch
		{
			return false;
		}
		
		return true;
	}
	
	public static bool SetStringArray(string key, params string[] stringArray)
	{
		// Newline is the separator, matching the one-argument GetStringArray.
		if (!PlayerPrefsX.SetStringArray(key, "\n"[0], stringArray)) return false;
		return true;
	}
	
	public static string[] GetStringArray(string key, char separator)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetString(key).Split(separator);
		}
		else
			return new string[0];
	}
	
	public static string[] GetStringArray(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			// An empty stored string still splits into one element holding "", so a saved {""}
			// reads back unchanged.
			return PlayerPrefs.GetString(key).Split("\n"[0]);
		}
		else
			return new string[0];
	}
	
	public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetString(key).Split(separator);
		}
		else
		{
			string[] stringArray = new string[defaultSize];
			for (int index=0; index<defaultSize; ++index)
				stringArray[index] = defaultValue;
			return stringArray;
		}
	}
	
	public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
	{
		// Same as the separator overload, with newline as the separator.
		return PlayerPrefsX.GetStringArray(key, "\n"[0], defaultValue, defaultSize);
	}
	#endregion
}
