/*
 * Plain holder for a tutorial step's name, a JSON object of values and a command step number.
 */
using SimpleJSON;

public class TutorialStepData
{
	public string name;
	public JSONClass values;
	public int commandStep;

	public TutorialStepData()
	{
	}
}
