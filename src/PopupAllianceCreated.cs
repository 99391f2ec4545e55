/*
 * Popup that shows a newly created alliance's name, motto and flag from AllianceCreateData; both
 * Close and CheckAlliancesPressed just close it through PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupAllianceCreated : MonoBehaviour {

	public Text lblAllianceName;
	public Text lblAllianceMotto;
	public FlagConstructor flag;

	public void Init(AllianceCreateData acd)
	{
		lblAllianceName.text = acd.allianceName;
		lblAllianceMotto.text = acd.motto;
		flag.Init(acd.flag);
	}
	
	public void Close()
	{
		PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>());
	}
	
	public void CheckAlliancesPressed()
	{
		Close();
	}
}
