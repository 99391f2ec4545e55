/*
 * Shows one pilot stat. The stat value sets how many slot children are active; value 3 with 5
 * children shows the first three. Label and tooltip text come from localization keys built from
 * the lowercased stat name, and the tooltip starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotStat : MonoBehaviour
{
	public Transform fullSlots;
	public PilotStat statType;
	public Text desc;

	public GameObject tooltip;
	public Text fullDesc;

	public void Init(string pilot)
	{
		desc.text = LocalizationManager.Instance.GetText("tid_pilot_stat_" + statType.ToString().ToLower());
		int val = GameDataManager.Instance.pilots[pilot].GetStat(statType);

		int i = 0;
		for (i = 0; i < fullSlots.childCount; i++)
		{
			fullSlots.GetChild(i).gameObject.SetActive(i < val);
		}

		tooltip.gameObject.SetActive(false);
		fullDesc.text = LocalizationManager.Instance.GetText("tid_pilot_stat_" + statType.ToString().ToLower() + "_desc");
	}
}
