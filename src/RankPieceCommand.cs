/*
 * Sends fuser_rankup for one titan, storing that titan's uid parsed as an int and writing it under
 * the titan key.
 */
using SimpleJSON;

public class RankPieceCommand : Command
{
	private int mbase;

	public RankPieceCommand(Titan aBase)
	{
		this.id = "fuser_rankup";
		this.ts = Utils.GetTimestamp();
		this.mbase = int.Parse(aBase.uid);
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		objData["cmd"] = this.id;
		objData["titan"] = new JSONData(this.mbase);
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
