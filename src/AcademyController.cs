using UnityEngine;

// The academy screen: the pilots list, the chosen pilot's skills and the skill points left to spend.
public class AcademyController : MonoBehaviour, IPilotsPanelReceiver
{
	public SkillPointsPanel skillsPointPanel;
	public UISkillsPanel skillsPanel;
	private string _pilot;

	void OnDestroy()
	{
		skillsPointPanel = null;
		skillsPanel = null;
		_pilot = null;
	}

	public void PilotSelected(UINewAcademyPilot pilot)
	{
		// A null pilot is the panel's empty option.
		_pilot = pilot.pilot;
		RefreshSkillsPanel();
	}

	public void RefreshSkillsPanel()
	{
		if (string.IsNullOrEmpty(_pilot))
			return;
		ObmelorDictionary<string, PlayerPilot> pilots = PlayerManager.Instance.player.pilots;
		skillsPanel.Init(_pilot, pilots.ContainsKey(_pilot) ? pilots[_pilot].level : 1, this);
	}
}
