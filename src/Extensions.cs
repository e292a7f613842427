using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers used across the game.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// Calls the action if anyone is listening.
	/// </summary>
	public static void Execute(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void Execute<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	/// <summary>
	/// The first element that matches (any element without a predicate), or the default when there
	/// is none.
	/// </summary>
	public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
	{
		if (source != null)
		{
			foreach (T item in source)
			{
				if (predicate == null || predicate(item))
				{
					return item;
				}
			}
		}
		return default(T);
	}

	/// <summary>
	/// A random element, or the default of an empty list.
	/// </summary>
	public static T GetRandom<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Sets the value of a key, adding the key if it is new.
	/// </summary>
	public static void Replace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
	{
		dictionary[key] = value;
	}

	/// <summary>
	/// The text converted to T, or def when it doesn't convert.
	/// </summary>
	public static T Cast<T>(this string text, T def)
	{
		try
		{
			return (T)Convert.ChangeType(text, typeof(T));
		}
		catch (Exception)
		{
			return def;
		}
	}

	public static int IndexOf<T>(this T[] array, T item)
	{
		return Array.IndexOf(array, item);
	}

	/// <summary>
	/// Linear interpolation through keys spread evenly over t from 0 to 1; t outside is clamped.
	/// </summary>
	public static Vector3 Lerp(Vector3[] keys, float t)
	{
		float pos = Mathf.Min(Mathf.Max(t, 0f), 1f) * (keys.Length - 1);
		int i = Mathf.Min((int)pos, keys.Length - 2);
		return Vector3.Lerp(keys[i], keys[i + 1], pos - i);
	}

	/// <summary>
	/// Each component of v times a random number between min and max.
	/// </summary>
	public static Vector3 RandomXYZ(Vector3 v, int min, int max)
	{
		return new Vector3(v.x * UnityEngine.Random.Range((float)min, max), v.y * UnityEngine.Random.Range((float)min, max), v.z * UnityEngine.Random.Range((float)min, max));
	}
}
