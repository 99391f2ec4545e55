/*
 * Plain data holder pairing an integer ID with a rarity string; it has no behavior.
 */
using SimpleJSON;

public class ArtifactsCommandClass
{
	public int ID;
	public string rarity;

	public ArtifactsCommandClass()
	{
	}
}
