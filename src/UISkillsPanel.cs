/*
 * Fills skill slots in order from the skills game data lists for the pilot at this level, then
 * hides the unused slots. Each slot gets the player's PlayerPilot when it is owned, or null so the
 * lock shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISkillsPanel : MonoBehaviour
{

	public UISkill[] skills;

	void OnDestroy()
	{
		CleanUpUtils.CleanUp(ref skills);
	}

	public void Init(string pilot, int level, AcademyController aController)
	{
		List<string> skillsSources = GameDataManager.Instance.GetSkillsForPilot(pilot, level);

		int i = 0;
		// i indexes skills directly, so the list must not be longer than skills.Length.
		foreach (string skillName in skillsSources)
		{
			skills[i].gameObject.SetActive(true);
			skills[i].Init(pilot, !PlayerManager.Instance.player.pilots.ContainsKey(pilot) ? null : PlayerManager.Instance.player.pilots[pilot], skillName, 0, 0, aController);
			i++;
		}
		for (; i < skills.Length; i++)
			skills[i].gameObject.SetActive(false);
	}
	
	public void Disable()
	{
		foreach(UISkill skill in this.skills)
			skill.Disable();
	}
	
	public void Enable()
	{
		foreach(UISkill skill in this.skills)
			skill.Enable();
	}
}
