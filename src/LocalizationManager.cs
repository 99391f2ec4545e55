/*
 * Maps text ids to display strings read from texts.json in the persistent data path. When that
 * file is absent, ConnectionManager first copies the defaults there. The instance is created
 * lazily and loads the file synchronously, keeping only its "texts" object. Lookups fall back to
 * the id itself, or to a format built around it, when the text is missing. The enum overloads turn
 * titan classes, categories, stats and parts into fixed ids and resolve them through
 * GetText(string).
 */
using System.IO;
using SimpleJSON;

public class LocalizationManager
{
	private static LocalizationManager _instance;

	private JSONClass objTexts;

	public LocalizationManager()
	{
		// _instance is set before loading, so a direct construction also becomes the shared
		// instance.
		_instance = this;
		LoadTexts();
	}

	public static LocalizationManager Instance
	{
		get
		{
			// The first access creates the instance, which reads the file right away.
			if(_instance == null)
			{
				_instance = new LocalizationManager();
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Loads the texts.
	/// </summary>
	private void LoadTexts()
	{
		// The defaults are copied first so that the read below finds a file.
		if(!File.Exists(string.Format("{0}/{1}.json", UnityEngine.Application.persistentDataPath, "texts")))
		{
			ConnectionManager.Instance.CopyDefaultTexts();
		}

		StreamReader sr = new StreamReader(string.Format("{0}/{1}.json", UnityEngine.Application.persistentDataPath, "texts"));
		string texts = sr.ReadToEnd();
		sr.Close();
		JSONClass obj = JSON.Parse(texts).AsObject;
		
		Init(obj);
	}

	/// <summary>
	/// Initialize the LocalizationManager.
	/// </summary>
	/// <param name="obj">Object.</param>
	public void Init(JSONClass obj)
	{
		// Only the "texts" child is kept, and calling Init again with another object replaces
		// every text.
		objTexts = obj["texts"].AsObject;
	}

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="id">Identifier.</param>
	public string GetText(string id)
	{
		// A missing, null or empty entry returns the id, so the key itself shows on screen.
		if(objTexts != null && objTexts[id] != null && !string.IsNullOrEmpty(objTexts[id].Value))
		{
			return objTexts[id].Value;
		}
		else
		{
			return id;
		}
	}

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="p1">P1.</param>
	public string GetText(string id, object p1)
	{
		string text = string.Empty;
		
		if(objTexts != null && !string.IsNullOrEmpty(objTexts[id].Value))
		{
			text = objTexts[id].Value;
		}
		else
		{
			// The fallback is "id {0} ", so GetText("x", 5) gives "x 5 ".
			text = string.Format("{0} {1} ", id, "{0}");
		}
		
		// A found text is used as the format string, so one that refers to {1} or higher makes
		// string.Format throw a FormatException.
		return string.Format(text, p1);
	}

	public string GetText(string id, object p1, object p2)
	{
		string text = string.Empty;

		if(objTexts != null && !string.IsNullOrEmpty(objTexts[id].Value))
		{
			text = objTexts[id].Value;
		}
		else
		{
			// The fallback is "id {0} {1}", so GetText("x", 1, 2) gives "x 1 2".
			text = string.Format("{0} {1}", id, "{0} {1}");
		}
		
		return string.Format(text, p1, p2);
	}

	public string GetText(string id, object p1, object p2, object p3)
	{
		string text = string.Empty;
		
		if(objTexts != null && !string.IsNullOrEmpty(objTexts[id].Value))
		{
			text = objTexts[id].Value;
		}
		else
		{
			// The fallback is "id {0} {1} {2} ", so the arguments a, b and c give "x a b c ".
			text = string.Format("{0} {1} ", id , "{0} {1} {2}");
		}
		
		return string.Format(text, p1, p2, p3);
	}

	#region Abbreviations getters

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="tc">Tc.</param>
	public string GetText(TitanClass tc)
	{
		// Values that are not listed return an empty string rather than an id.
		switch(tc)
		{
		case TitanClass.TANK:
			return GetText("tid_class_tank");
		case TitanClass.RANGED:
			return GetText("tid_class_ranged");
		case TitanClass.SUPPORT:
			return GetText("tid_class_support");
		case TitanClass.HEALER:
			return GetText("tid_class_healer");
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="tc">Tc.</param>
	public string GetText(TitanCategory tc)
	{
		switch(tc)
		{
		case TitanCategory.BASIC:
			return GetText("tid_category_basic");
		case TitanCategory.PRO:
			return GetText("tid_category_pro");
		case TitanCategory.ELITE:
			return GetText("tid_category_elite");
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="ts">Ts.</param>
	public string GetText(TitanStatsType ts)
	{
		switch(ts)
		{
		case TitanStatsType.ARMOR:
			return GetText("tid_stat_armor");
		case TitanStatsType.BALISTIC_RESISTANCE:
			return GetText("tid_stat_balistic_resistance");
		case TitanStatsType.ENERGY_RESISTANCE:
			return GetText("tid_stat_energy_resistance");
		case TitanStatsType.MELEE_DAMAGE:
			return GetText("tid_stat_melee_damage");
		case TitanStatsType.MOVEMENT_SPEED:
			return GetText("tid_stat_movement_speed");
		case TitanStatsType.POWER:
			return GetText("tid_stat_power");
		case TitanStatsType.RANGE_DAMAGE:
			return GetText("tid_stat_range_damage");
		case TitanStatsType.LEVEL:
			return GetText("tid_stat_level");
		case TitanStatsType.RANK:
			return GetText("tid_stat_rank");
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="t">T.</param>
	/// <param name="a">The attack type.</param>
	public string GetText(TitanPartType t, AttackType a)
	{
	    // Body and legs use tid_part_ ids, and an arm's id depends on the attack type; any other
	    // combination returns empty.
	    switch (t)
		{
		case TitanPartType.BODY:
			return GetText("tid_part_body");
		case TitanPartType.LEGS:
			return GetText("tid_part_legs");
		case TitanPartType.ARM:
			switch (a)
			{
			case AttackType.RANGED:
				return GetText("titan_part_arm_ranged");
			case AttackType.MELEE:
				return GetText("titan_part_arm_melee");
			case AttackType.NONE:
				return GetText("titan_part_arm");
			default:
				break;
			}
			break;
		default:
			break;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Gets the text for forge.
	/// </summary>
	/// <returns>The text for forge.</returns>
	/// <param name="t">T.</param>
	/// <param name="a">The attack type.</param>
	public string GetTextForge(TitanPartType t, AttackType a)
	{
	    // This differs from GetText(TitanPartType, AttackType) only in using titan_part_ ids for
	    // body and legs.
	    switch (t)
		{
		case TitanPartType.BODY:
			return GetText("titan_part_body");
		case TitanPartType.LEGS:
			return GetText("titan_part_legs");
		case TitanPartType.ARM:
			switch (a)
			{
			case AttackType.RANGED:
				return GetText("titan_part_arm_ranged");
			case AttackType.MELEE:
				return GetText("titan_part_arm_melee");
			case AttackType.NONE:
				return GetText("titan_part_arm");
			default:
				break;
			}
			break;
		default:
			break;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="t">T.</param>
	/// <param name="a">The arm side.</param>
	public string GetText(TitanPartType t, TitanArm a)
	{
		// Like the attack-type version, but an arm's id is chosen by its left or right side.
		switch (t)
		{
		case TitanPartType.BODY:
			return GetText("tid_part_body");
		case TitanPartType.LEGS:
			return GetText("tid_part_legs");
		case TitanPartType.ARM:
			switch (a)
			{
			case TitanArm.LEFT:
				return GetText("titan_part_left_arm");
			case TitanArm.RIGHT:
				return GetText("titan_part_right_arm");
			case TitanArm.NONE:
				return GetText("titan_part_arm");
			default:
				break;
			}
			break;
		default:
			break;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Checks whether a text with the given id exists.
	/// </summary>
	public bool ContainsText(string s){
		// Returns true for a key whose value is empty, which GetText still treats as missing.
		return objTexts.ContainsKey (s);
	}

	#endregion
}
