/*
 * Extension helpers for arrays and lists: joining elements into one string through a shared
 * StringBuilder, removing several indices at once, filling an array, and null-tolerant counting
 * and concatenation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class ListUtils
{
	/// <summary>
	/// Shared by both GetString overloads and emptied before and after each use, so calls must not
	/// overlap across threads.
	/// </summary>
	static readonly StringBuilder _builder = new StringBuilder ();

	public static string GetString<T>(this T[] source, string delimiter = " ")
	{
		if (source == null)
			return string.Empty;

		RefToUriUtils.Clear(_builder);

		var count = source.Length;
		// Every element but the last is followed by the delimiter, so [1,2,3] with "," gives
		// "1,2,3", and an empty array gives an empty string.
		for (var i = 0; i < count - 1; i++)
		{
			_builder.Append(source[i]);
			_builder.Append(delimiter);
		}

		if (count > 0)
			_builder.Append(source[count - 1]);
		
		var s = _builder.ToString();
		RefToUriUtils.Clear(_builder);
		return s;
	}

	public static string GetString<T>(this List<T> source, string delimiter = " ")
	{
		if (source == null)
			return string.Empty;
		
		RefToUriUtils.Clear(_builder);
		
		var count = source.Count;
		for (var i = 0; i < count - 1; i++)
		{
			_builder.Append(source[i]);
			_builder.Append(delimiter);
		}
		
		if (count > 0)
			_builder.Append(source[count - 1]);
		
		var s = _builder.ToString();
		RefToUriUtils.Clear(_builder);
		return s;
	}

	public static void RemoveRange<T>(this List<T> source, int[] indicesToRemove)
	{
		// Ascending sort, then removal from the end, so earlier removals never shift indices still
		// waiting; the caller's array is sorted in place.
		Array.Sort (indicesToRemove, delegate(int x, int y) {
			return x.CompareTo(y);
		});

		for (int i = indicesToRemove.Length - 1; i >= 0; i--)
		{
			source.RemoveAt(indicesToRemove[i]);
		}
	}

	public static void Populate<T>(this T[] array, T value)
	{
		if (array == null)
			return;

		var count = array.Length;
		for (int i = 0; i < count; i++)
			array[i] = value;
	}

	public static int Count<T>(this T[] array)
	{
		return array != null ? array.Length : 0;
	}

	public static T[] Concact<T>(T[] x, T[] y)
	{
		var xC = Count(x);
		var yC = Count(y);

		var totalCount = xC + yC;

		// Returns null, not an empty array, when both inputs are null or empty.
		if (totalCount <= 0)
			return null;

		var finalArray = new T[totalCount];

		var currentIndex = 0;

		if (xC > 0)
		{
			x.CopyTo(finalArray, currentIndex);
			currentIndex = xC;
		}

		if (yC > 0)
			y.CopyTo(finalArray, currentIndex);
		
		return finalArray;
	}
}
