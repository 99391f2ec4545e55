/*
 * Builds the player_levelup payload once in the constructor with just the command name and
 * timestamp, and ToJSON returns that object.
 */
using SimpleJSON;

public class PlayerLevelUpCommand : Command
{
	private JSONClass objData;

	public PlayerLevelUpCommand (string[] aPtpUids)
	{
		this.objData = new JSONClass();

		this.id = "player_levelup";
		this.ts = Utils.GetTimestamp();

		this.objData["cmd"] = this.id;
		this.objData["ts"] = new JSONData(this.ts);
	}

	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
