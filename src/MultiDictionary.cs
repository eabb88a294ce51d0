/*
 * Maps each key to a list of values, creating the list on the first Add for that key.
 */
using System.Collections.Generic;

public class MultiDictionary<TKey, TValue>
{
	private Dictionary<TKey, List<TValue>> dict = new Dictionary<TKey, List<TValue>>();
	
	public List<TValue> this[TKey key]
	{
		get
		{
			// A missing key returns a fresh list that is not stored, so adding to it does not
			// change the dictionary.
			if (dict.ContainsKey(key))
				return dict[key];
			else
				return new List<TValue>();
		}
	}

	public void Add(TKey key, TValue value)
	{
		if (!dict.ContainsKey(key))
			dict.Add(key, new List<TValue>());

		dict[key].Add(value);
	}

	public bool Remove(TKey key, TValue value)
	{
		if (!dict.ContainsKey(key))
			return false;

		// Removes one matching value; an emptied list stays under its key until RemoveAllWithKey
		// is called.
		return dict[key].Remove(value);
	}

	public bool RemoveAllWithKey(TKey key)
	{
		return dict.Remove(key);
	}
}
