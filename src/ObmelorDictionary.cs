/*
 * A plain Dictionary; the second constructor copies the given dictionary's entries.
 */
using System.Collections.Generic;

public class ObmelorDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
	public ObmelorDictionary()
	{
	}

	public ObmelorDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
	{
	}
}
