/*
 * Shows one skill with its localized name and description, and an icon chosen by the skill's type
 * from game data. The lock shows when there is no pilot or the pilot lacks the skill. Disable and
 * Enable swap the icon to the disabled material and back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkill : MonoBehaviour
{
	public Image img;
	public Text lblTitle;
	public Text lblDesc;
	public Image locked;
	
	
	public PlayerPilot pilot;
	public string skillName;

	void OnDestroy()
	{
		pilot = null;

		lblTitle = null;
		lblDesc = null;

		CleanUpUtils.CleanUp(ref locked);
		CleanUpUtils.CleanUp(ref img);
	}
	
	public virtual void Init(string playerName, PlayerPilot aPilot, string aSkillName, int buildingLevel, int pilotLevel, AcademyController aController)
	{
		this.pilot = aPilot;
		this.skillName = aSkillName;
		
		// The title, description and lock are optional and null-checked, but img must be assigned.
		if (lblTitle != null)
		lblTitle.text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_name", aSkillName));
		
		if(lblDesc != null)
		lblDesc.text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc", aSkillName));
		
		img.sprite = SharedImagesManagerEx.Instance.GetSkillIcon(GameDataManager.Instance.skills[aSkillName].type);
		
		// A null pilot, meaning the player does not own the pilot, always shows the lock.
		if (locked != null)
		locked.gameObject.SetActive(pilot == null || !pilot.skills.ContainsKey(skillName));
	}

	public void Disable()
	{
		img.material = SharedImagesManagerEx.Instance.disabledUI;
	}
	
	public void Enable()
	{
		img.material = null;
	}
	
}
