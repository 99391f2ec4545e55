/*
 * Popup listing the rewards for one war at one alliance level. Init looks up
 * warRewards[warId][allianceLevel], takes the first piece and first pilot definition when present,
 * together with the credits, and hands them to rewardPanel. Close closes the popup and then runs
 * the onDestroy callback stored by Init, if there is one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class PopupAllianceWarsRewards : MonoBehaviour {

    public AllianceWarRewardPanel rewardPanel;
    private Action _onDestroy; 

    void OnDestroy()
    {
        rewardPanel = null;
        _onDestroy = null;
    }

	public void Init(int warId, int allianceLevel, Action onDestroy)
	{
        List<JSONClass> pieces = new List<JSONClass>();
        List<KeyValuePair<String, int>> pilots = new List<KeyValuePair<string, int>>();
        _onDestroy = onDestroy;
		int credits;
        AllianceWarsRewardsData m = GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel];
        // Only index 0 of pieces and pilots is used; further entries are ignored, and the last two
        // rewardPanel arguments are always 0.
        if (m.pieces.Count > 0) {
            pieces.Add(GameDataManager.Instance.warPiecesDefinition[GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].pieces[0].AsInt]);
        }
        {
            AllianceWarsRewardsData m_6 = GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel];
            if (m_6.pilots.Count > 0) {
                pilots.Add(GameDataManager.Instance.warPilotsDefinition[GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].pilots[0].AsInt]);
            }
            credits = GameDataManager.Instance.allianceData.warRewards[warId][allianceLevel].c;
            rewardPanel.Init(pieces, pilots, credits, 0, 0);
        }
		
	}
	
	public void Close()
	{
		PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>());
        if (_onDestroy != null) {
            _onDestroy();
        }
	}
}
