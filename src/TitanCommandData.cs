/*
 * Plain data holder pairing an integer ID with an armor value.
 */
using SimpleJSON;

public class TitanCommandData
{	
	public int ID;
	public int armor;
	
	public TitanCommandData()
	{
	}
}
