/*
 * Plain holder for a defense's display data: names, type, description and stat values kept as
 * strings, plus an artifact flag. Nothing here parses or formats them.
 */
using SimpleJSON;

/// <summary>
/// Defenses description class.
/// </summary>
public class DefensesDescriptionClass
{
	public string technicalName;
	public string name;
	public string type;
	public string description;
	public string damage;
	public string range;
	public string cadency;
	public string armor;
	public bool artifact;

	public DefensesDescriptionClass()
	{
	}
}
