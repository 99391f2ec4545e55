/*
 * Builds the attacker's end-of-battle PvP payload. The full constructor reads each titan's
 * remaining armor and pilot from its game object. It splits the total XP among pilots whose titans
 * kept armor, and adds client-changed parts, used turrets with their levels and dropped artifact
 * counts. The short constructor fills the same keys for a retreat known only by titan uids. Every
 * collection is sorted before it is written, and ToJSON returns the object built once.
 */
using System.Collections.Generic;

using SimpleJSON;

public class PVPEndCommand : Command
{
	private JSONClass objData;

	public PVPEndCommand(string enemyId, string pvp, ObmelorDictionary<string, int> aTurrets, List<UnityEngine.GameObject> allTitans,
	                     PVPResultData resultData, bool aWin, int totalXP, ObmelorDictionary<Artifact, int> drops, List<PlayerTitanPart> parts, bool retreat)
	{
		this.id = "pvp_end_attacker";
		this.ts = Utils.GetTimestamp();
		this.objData = new JSONClass();

		JSONClass titans = new JSONClass();
		JSONClass xp = new JSONClass();

		List<string> uids = new List<string>();
		List<string> pilotsWhoFought = new List<string>();
		List<KeyValuePair<string, int>> pieceArmorList = new List<KeyValuePair<string, int>>(); // Used to sort the list in the spin order before the for loop


		foreach(UnityEngine.GameObject t in allTitans)
		{
			// Armor is rounded to the nearest int, and only a titan above zero counts as having
			// fought and gets an XP share.
			int armor = UnityEngine.Mathf.RoundToInt(t.GetComponent<StatsControl>().getCurrentArmor());

			// Adding pilots to the list
			uids.Add(t.GetComponent<ObjectID>().titanClass.pilot.name);

			if (armor > 0)
			{
				pilotsWhoFought.Add(t.GetComponent<ObjectID>().titanClass.pilot.name);
			}

			pieceArmorList.Add(new KeyValuePair<string, int>(t.GetComponent<ObjectID>().titanClass.uid, armor));
		}

		// Sorting
		pieceArmorList.Sort(new System.Comparison<KeyValuePair<string, int>>(Utils.CompareTitansOrder));

		// Parsing the sorted list to titans object
		foreach(KeyValuePair<string, int> item in pieceArmorList)
		{
			titans[item.Key] = new JSONData(item.Value);
		}

		// Sorting
		uids.Sort();

		// Handling the XP predicition
		foreach(string u in uids)
		{
			if (pilotsWhoFought.Contains(u))
			{
				// The count is at least 1 here because u is in pilotsWhoFought. The division is
				// integer division before rounding, so totalXP 100 over 3 pilots gives 33 each.
				xp[u] = new JSONData(UnityEngine.Mathf.RoundToInt(totalXP/pilotsWhoFought.Count));
			}
			else
			{
				xp[u] = new JSONData(0);
			}
		}

		JSONClass pieces = new JSONClass();

		// Parsing the modified parts by the client
		if (parts != null)
		{
			// Sorting
			parts.Sort(new System.Comparison<PlayerTitanPart>(ComparePartsUIDs));
			// The caller's parts list has just been sorted in place by numeric uid, and each
			// part's own CreateJSONData output is stored under its uid.
			foreach(PlayerTitanPart p in parts)
			{
				pieces[p.uid] = p.CreateJSONData();
			}
		}

		// Used bosses
		JSONClass turrets = new JSONClass();

		List<string> sortedBosses = new List<string>();
		// Turret uids are copied out of the dictionary so they can be sorted as strings before
		// their levels are read back.
		foreach (string s in aTurrets.Keys)
		{
			sortedBosses.Add(s);
		}
		// Sort
		sortedBosses.Sort();

		// Parse
		foreach(string bossUID in sortedBosses)
		{
			int lvl = aTurrets[bossUID];
			turrets.Add(bossUID, new JSONData(lvl));
		}

		// Handling artifacts
		JSONClass artifacts = new JSONClass();

		List<Artifact> drArtifacts = new List<Artifact>();
		if (drops != null)
		{
			foreach(Artifact k in drops.Keys)
			{
				drArtifacts.Add(k);
			}
		}
		// Sort the list
		drArtifacts.Sort(new System.Comparison<Artifact>(CompareArtifactsOrder));

		// Parse
		foreach(Artifact a in drArtifacts)
		{
			int count = (int)drops[a];
			artifacts.Add(a.name, new JSONData(count));
		}

		JSONClass stats = new JSONClass();
		stats["t"] = new JSONData(resultData.t);
		stats["u"] = new JSONData(resultData.u);

		this.objData["artifacts"] = artifacts;
		this.objData["cmd"] = this.id;
		// int.Parse throws FormatException if enemyId is not numeric, so a numeric defender id is
		// required.
		this.objData["defender"] = new JSONData(int.Parse(enemyId));
		string[] mapParts = pvp.Split ('_');
		// Uses the text after the first underscore when there is one: "pvp_7" gives "7", "a_b_c"
		// gives "b", and "forest" is kept whole.
		this.objData["map"] = (mapParts.Length != 1) ? mapParts[1] : mapParts[0];
		this.objData["pieces"] = pieces;
		this.objData["resources"] = stats;
		// retreat is sent only for a loss; a win carries no retreat key.
		if (!aWin)
			this.objData["retreat"] = new JSONData(retreat);
		// The session value is the random manager's seed string parsed to an unsigned int, which
		// throws if the seed is not numeric.
		this.objData["session"] = new JSONData(uint.Parse(ObmelorRandomManager.Instance.seed));
		this.objData["titans"] = titans;
		this.objData["ts"] = new JSONData(this.ts);
		this.objData["turrets"] = turrets;
		this.objData["win"] = new JSONData(aWin);
		this.objData["xp"] = xp;
	}

	/// <summary>
	/// Retreat-only variant: every titan is reported with zero armor, with no XP, turrets, pieces
	/// or artifacts, zero resources, retreat true and win false.
	/// </summary>
	public PVPEndCommand(string enemyId, string pvp, List<string> allTitans)
	{
		this.id = "pvp_end_attacker";
		this.ts = Utils.GetTimestamp();
		this.objData = new JSONClass();

		JSONClass titans = new JSONClass();
		JSONClass xp = new JSONClass();

		List<string> uids = new List<string>();
		List<KeyValuePair<string, int>> pieceList = new List<KeyValuePair<string, int>>(); // Used to sort the list in the spin order before the for loop


		foreach(string uid in allTitans)
		{
			int armor = 0;

			pieceList.Add(new KeyValuePair<string, int>(uid, armor));
		}

		// Sorting
		pieceList.Sort(new System.Comparison<KeyValuePair<string, int>>(Utils.CompareTitansOrder));

		// Parsing the sorted list to titans object
		foreach(KeyValuePair<string, int> item in pieceList)
		{
			titans[item.Key] = new JSONData(item.Value);
		}

		JSONClass turrets = new JSONClass();
		JSONClass artifacts = new JSONClass();
		JSONClass pieces = new JSONClass();

		JSONClass stats = new JSONClass();
		stats["t"] = new JSONData(0);
		stats["u"] = new JSONData(0);

		this.objData["artifacts"] = artifacts;
		this.objData["cmd"] = this.id;
		this.objData["defender"] = new JSONData(int.Parse(enemyId));
		string[] mapParts = pvp.Split ('_');
		this.objData["map"] = (mapParts.Length != 1) ? mapParts[1] : mapParts[0];
		this.objData["pieces"] = pieces;
		this.objData["resources"] = stats;
		this.objData["retreat"] = new JSONData(true);
		this.objData["session"] = new JSONData(uint.Parse(ObmelorRandomManager.Instance.seed));
		this.objData["titans"] = titans;
		this.objData["ts"] = new JSONData(this.ts);
		this.objData["turrets"] = turrets;
		this.objData["win"] = new JSONData(false);
		this.objData["xp"] = xp;
	}

	private int CompareArtifactsOrder(Artifact a, Artifact b)
	{
		return a.name.CompareTo(b.name);
	}

	private int ComparePartsUIDs(PlayerTitanPart a, PlayerTitanPart b)
	{
		// Compares uids as numbers, not text, so "9" sorts before "10"; a non-numeric uid throws
		// FormatException.
		if (int.Parse(a.uid) > int.Parse(b.uid))
			return 1;
		else if (int.Parse(a.uid) < int.Parse(b.uid))
			return -1;
		else
			return 0;
	}

	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
