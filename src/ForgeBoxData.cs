/*
 * Holds box data read from the server: ForgeBoxData is a plain field holder with an empty
 * constructor, while TimeBoxData fills its fields from one JSON object. TimeBoxData also builds a
 * list of TimeBoxElement entries from a second JSON object whose keys are integer strings, then
 * sorts that list by key.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class ForgeBoxData
{
	public List<KeyValuePair<int, int>> rolls;
	public int c;
	public int t;
	public int u;
	public int parent;
	public bool free_only;
	public int background;
	public int image;

	public int start;
	public int duration;
	public int id;
	public ForgeCost forgeCost;
	public JSONArray piecesMaxReward;
	public JSONArray artifactsMaxReward;
	public JSONArray pilotsMaxReward;
	public ForgeBoxData ()
	{
	}
}

public class TimeBoxElement
{
	public int key;
	public string pilot;
	public JSONClass piece;
	public string artifact;

	public TimeBoxElement(int aKey, JSONClass obj)
	{
		key = aKey;
		pilot = obj["pilot_card"].Value;
		piece = obj["piece"].AsObject;
		artifact = obj["artifact"].Value;
	}

	/// <summary>
	/// Two elements are equal when their pilot and artifact strings match and their piece objects
	/// serialize to the same text; key is ignored, so elements stored under different keys can
	/// compare equal.
	/// </summary>
	public static bool CompareData(TimeBoxElement t1, TimeBoxElement t2)
	{
		return t1.pilot == t2.pilot &&
				t1.piece.ToString() == t2.piece.ToString() &&
				t1.artifact == t2.artifact;
	}

}

public class TimeBoxData
{
	public int key;
	public int c;
	public int t;
	public int u;
	public string pilot = string.Empty;
	public string artifact = string.Empty;
	public int startTS;
	public int duration;
	public int titan;
	public List<TimeBoxElement> elements;

	public TimeBoxData(int aKey, JSONClass obj, JSONClass objElements)
	{
		key = aKey;
		c = obj["c"].AsInt;
		t = obj["t"].AsInt;
		u = obj["u"].AsInt;
		startTS = obj["start"].AsInt;
		duration = obj["duration"].AsInt;
		titan = obj["titan"].AsInt;
		pilot = obj["pilot"].Value;
		artifact = obj["artifact"].Value;

		this.elements = new List<TimeBoxElement>();
		UnityEngine.Debug.Log(objElements);
		// Every key must be an integer string, because int.Parse throws on any other key and
		// construction fails.
		foreach (KeyValuePair<string, JSONNode> kv in objElements)
			this.elements.Add(new TimeBoxElement(int.Parse(kv.Key), kv.Value.AsObject));

		// Sorting by numeric key orders keys "10" and "2" as 2 then 10, which string order would
		// not do.
		this.elements.Sort(CompareSortElements);
	}

	private int CompareSortElements(TimeBoxElement a, TimeBoxElement b)
	{
		return a.key.CompareTo(b.key);
	}
}
