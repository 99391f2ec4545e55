/*
 * Builds the tutorial_end command, naming the finished tutorial by its id string, with the
 * timestamp.
 */
using SimpleJSON;

public class TutorialEndCommand : Command
{
	private string tutorial;

	public TutorialEndCommand(string tutId)
	{
		id = "tutorial_end";
		ts = Utils.GetTimestamp();
		tutorial = tutId;
	}

	public override JSONClass ToJSON()
	{
		JSONClass obj = new JSONClass();
		obj["cmd"] = id;
		obj["tutorial"] = tutorial;
		obj["ts"] = new JSONData(ts);
		return obj;
	}
}
