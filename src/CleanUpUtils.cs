using System;
using System.Collections.Generic;

// Drops the references a component holds when it is destroyed, so that assets can be unloaded.
public static class CleanUpUtils
{
	public static void CleanUp<T>(ref T obj)
	{
		obj = default(T);
	}

	public static void CleanUp<T>(ref T[] array)
	{
		if (array != null)
		{
			Array.Clear(array, 0, array.Length);
		}
		array = null;
	}

	public static void CleanUp<T>(ref List<T> list)
	{
		CleanUpSimple(ref list);
	}

	public static void CleanUp<TKey, TValue>(ref ObmelorDictionary<TKey, TValue> dictionary)
	{
		if (dictionary != null)
		{
			dictionary.Clear();
		}
		dictionary = null;
	}

	public static void CleanUpSimple<T>(ref List<T> list)
	{
		if (list != null)
		{
			list.Clear();
		}
		list = null;
	}
}
