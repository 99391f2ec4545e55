/*
 * Builds the skill_upgrade payload for a pilot name and a skill name once, logs it, and ToJSON
 * returns it.
 */
using SimpleJSON;
using UnityEngine;

public class SkillUpgradeCommand : Command
{
	private JSONClass objData;

	public SkillUpgradeCommand (string aPilot, string aSkill)
	{
		this.objData = new JSONClass();

		this.id = "skill_upgrade";
		this.ts = Utils.GetTimestamp();

		string skill = aSkill;
		string pilot = aPilot;

		this.objData["cmd"] = this.id;
		// While a mini tutorial is active, the command becomes skill_upgrade_minitut and carries
		// the tutorial's current step, read at construction time.
		if (TutorialManager.instance.activeMiniTutorial != 0)
		{
			this.objData["cmd"] = this.id + "_minitut";
			this.objData["minitut"] = new JSONData(TutorialManager.instance.GetCurrentStep());
		}
		this.objData["pilot"] = pilot;
		this.objData["skill"] = skill;
		this.objData["ts"] = new JSONData(this.ts);
		Debug.Log(objData);
	}

	public override JSONClass ToJSON ()
	{
		return objData;
	}
}
