/*
 * Shows one alliance's profile: name, level, relics, a 3D flag, the summed member power and a list
 * of member slots grouped by rank. Init clears old slots and requests alliance/state. GotAlliance
 * stores the reply, shares it with MegaManagerAlliance's controller and calls UpdateScreen, which
 * builds a sorted list of player id and rank, clones one slot per entry and fills the labels.
 * RefreshPlayersSlots edits that list after a rank change or removal and rebuilds the slots. The
 * loading blocker is reached through controller when there is one, and through rankingPanel
 * otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyAllianceRankingScreen : MonoBehaviour {

	public Text						lblAllianceName;
	public Text						lblLevel;
	public Text						lblFlags;
    public Text                     lblRelics;
    public FlagConstructor3D        flag3D;
    public GameObject               playersGrid;
    public GameObject               myPanelHeader;

    public GameObject               memberSlot;

    public AllianceTooltipHangarDefense tooltipHangarDefense;

    [HideInInspector]
    public AllianceRankingsPanel    controller;

    public RankingPanel             rankingPanel;

    /// <summary>
    /// The reply's data object, holding "alliance" and "players". It stays null until GotAlliance
    /// runs, so the methods that read it must not run earlier.
    /// </summary>
    private SimpleJSON.JSONClass    allianceInfo;
    private FlagAlliance            flagObject;

    private List<AllianceRankingMemberSlot> slots;
    private int     alliance;
    /// <summary>
    /// The four rank arrays from the last reply. GetPlayersNumberInRank counts from these, so edits
    /// made by RefreshPlayersSlots do not change its results.
    /// </summary>
    private SimpleJSON.JSONArray arr1;
    private SimpleJSON.JSONArray arr2;
    private SimpleJSON.JSONArray arr3;
    private SimpleJSON.JSONArray arr4;
    /// <summary>
    /// Pairs of player id and rank, kept sorted by rank; the slots are built from this list.
    /// </summary>
    private List<KeyValuePair<string, int>> playersRanks;

    private void OnDestroy()
    {
        lblAllianceName         = null;
        lblLevel                = null;
        lblFlags                = null;
        lblRelics               = null;
        flag3D                  = null;
        playersGrid             = null;
        myPanelHeader           = null;
        alliancePlayerMessage   = null;
        memberSlot              = null;
        tooltipHangarDefense    = null;
        controller              = null;
        allianceInfo            = null;
        flagObject              = null;

        arr1                    = null;
        arr2                    = null;
        arr3                    = null;
        arr4                    = null;

        CleanUpUtils.CleanUpSimple(ref playersRanks);
        CleanUpUtils.CleanUp(ref slots);
    }
    /// <summary>
    /// The rankingPanel argument replaces the Inspector value, so calling without it sets the field
    /// to null. The flag stays hidden until the reply arrives.
    /// </summary>
    public void Init(int aAlliance, AllianceRankingsPanel aController, RankingPanel rankingPanel = null)
    {
		CleanSlots ();
        alliance                        = aAlliance;
        this.controller                 = aController;
        this.rankingPanel               = rankingPanel;
        flag3D.gameObject.SetActive(false);
		GetAllianceInfo (alliance);
        this.playersGrid.SetActive(true);
        this.myPanelHeader.SetActive(true);
        this.alliancePlayerMessage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ranks outside 1 to 4 give 0. The arrays are filled only by UpdateScreen.
    /// </summary>
    public int GetPlayersNumberInRank(int rank)
    {
        switch(rank)
        {
            case(1):
                return arr1.Count;
            case(2):
                return arr2.Count;
            case(3):
                return arr3.Count;
            case(4):
                return arr4.Count;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Destroys the slot objects but keeps the list; PopulateMembers replaces the list the next
    /// time it runs.
    /// </summary>
    public void CleanSlots()
    {
        if (slots == null)
        {
            return;
        }

        foreach (AllianceRankingMemberSlot member in slots)
        {
            Destroy(member.gameObject);
        }
    }

    /// <summary>
    /// Sorts by rank ascending, so rank 1 comes first. List.Sort is not stable, so players with the
    /// same rank may not keep their reply order.
    /// </summary>
    private int CompareRanks(KeyValuePair<string, int> a, KeyValuePair<string, int> b)
    {
        if(a.Value > b.Value)
        {
            return (1);
        }
        else if(a.Value < b.Value)
        {
            return (-1);
        }

        return (0);
    }

    /// <summary>
    /// With remove set, drops the first entry with the player's id. Otherwise it gives the player's
    /// new rank only to the entry that matches both the id and oldRank. Then it re-sorts, destroys
    /// the current slot objects and rebuilds them all.
    /// </summary>
    public void RefreshPlayersSlots(AlliancePlayer aPlayer, int oldRank, bool remove = false)
    {
        if (remove)
        {
            for (int u = 0; u < playersRanks.Count; u++)
            {
                if (playersRanks[u].Key == aPlayer.id)
                {
                    playersRanks.RemoveAt(u);
                    break;
                }
            }
        }
        else
        {
            for (int u = 0; u < playersRanks.Count; u++)
            {
                if (playersRanks[u].Key == aPlayer.id && playersRanks[u].Value == oldRank)
                {
                    playersRanks[u] = new KeyValuePair<string, int>(aPlayer.id, aPlayer.rank);
                    break;
                }
            }
        }

        playersRanks.Sort(CompareRanks);

        // Destroy takes effect at the end of the frame, so the old and new slot objects exist
        // together until then.
        foreach (AllianceRankingMemberSlot member in slots)
        {
            Destroy(member.gameObject);
        }

        PopulateMembers();
        UpdatePower();
    }

    public void UpdateScreen()
    {
        MakePlayersList();
        PopulateMembers();

        lblAllianceName.text    = allianceInfo["alliance"].AsObject["name"].Value;
        lblLevel.text           = allianceInfo["alliance"].AsObject["level"].Value;
        lblRelics.text          = allianceInfo["alliance"].AsObject["wonders"].Value;
        flagObject              = new FlagAlliance(allianceInfo["alliance"].AsObject["flag"].Value);
        flag3D.gameObject.SetActive(true);
        flag3D.Init(flagObject);

        // Runs after PopulateMembers, since it sums over the slots that call creates.
        UpdatePower();
    }

    private void UpdatePower()
    {
        int power   = 0;
        foreach (AllianceRankingMemberSlot member in slots)
        {
            power   += member.GetPower();
        }

        // The summed member power is shown in lblFlags.
        lblFlags.text = power.ToString();
    }

    private void MakePlayersList()
    {
        playersRanks    = new List<KeyValuePair<string, int>>();

        // Members come from rank_1 to rank_4, and each id is paired with the number of the array
        // it came from.
        arr1 = allianceInfo["alliance"].AsObject["rank_1"].AsArray;
        arr2 = allianceInfo["alliance"].AsObject["rank_2"].AsArray;
        arr3 = allianceInfo["alliance"].AsObject["rank_3"].AsArray;
        arr4 = allianceInfo["alliance"].AsObject["rank_4"].AsArray;

        foreach (SimpleJSON.JSONNode node in arr1)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 1));
        }
        foreach (SimpleJSON.JSONNode node in arr2)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 2));
        }
        foreach (SimpleJSON.JSONNode node in arr3)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 3));
        }
        foreach (SimpleJSON.JSONNode node in arr4)
        {
            playersRanks.Add(new KeyValuePair<string, int>(node.Value, 4));
        }

        playersRanks.Sort(CompareRanks);
    }

    private void UserPlayerNoLongerInThisAlliance()
    {
        if(controller != null)
        {
            controller.controller.blocker.gameObject.SetActive(true);
        }

        if (controller != null)
        {
            controller.controller.blocker.Init("tid_loading");
        }

        if (MegaManagerAlliance.Instance != null)
        {
            MegaManagerAlliance.Instance.Init();
        }
    }

    private void PopulateMembers()
    {
        slots       = new List<AllianceRankingMemberSlot>();

        int r = 0;
        foreach (KeyValuePair<string, int> str in playersRanks)
        {
            GameObject obj = memberSlot;
            obj = (GameObject)ObjectsInstantiator.LoadObject(memberSlot);
            obj.transform.SetParent(memberSlot.transform.parent);
            obj.transform.localScale    = memberSlot.transform.localScale;
            obj.transform.localRotation = memberSlot.transform.localRotation;
            obj.transform.localPosition = memberSlot.transform.localPosition;

            obj.SetActive(true);

            AlliancePlayer player               = new AlliancePlayer();
            // Each member's details are looked up by id in the players object.
            player.alliance                     = allianceInfo["players"].AsObject[str.Key].AsObject["alliance"].AsInt;
            player.id                           = str.Key;
            player.mapHash                      = allianceInfo["players"].AsObject[str.Key].AsObject["map"].Value;
            player.dataHash                     = allianceInfo["players"].AsObject[str.Key].AsObject["data"].Value;
            player.icon                         = allianceInfo["players"].AsObject[str.Key].AsObject["icon"].AsInt;
            player.playerName                   = allianceInfo["players"].AsObject[str.Key].AsObject["name"].Value;
            player.power                        = allianceInfo["players"].AsObject[str.Key].AsObject["power"].AsInt;
            player.rank                         = str.Value;

            // True when this entry is the last one or the next entry has a higher rank. For ranks
            // [1, 2, 2, 3] it gives true, false, true, true.
            bool lastOfRank                     = r >= playersRanks.Count - 1 || (r < playersRanks.Count - 1 && playersRanks[r+1].Value > str.Value);
            AllianceRankingMemberSlot memSlot   = obj.GetComponent<AllianceRankingMemberSlot>();
            memSlot.Init(player, lastOfRank, this);
            slots.Add(memSlot);
            r++;
        }

        // Requires at least one member: with none, the index is -1 and the list indexer throws.
        slots[slots.Count - 1].MakeBig();

        // When the screen was opened from the rankings panel, that panel's blocker is hidden here
        // once the list is built.
        if(rankingPanel != null)
        {
            rankingPanel.blocker.gameObject.SetActive(false);
        }
    }

	private void GetAllianceInfo(int alliance)
	{
        if(controller != null)
        {
            controller.controller.blocker.gameObject.SetActive(true);
        }

        if (controller != null)
        {
            controller.controller.blocker.Init("tid_loading");
        }

		// Builds the common request fields with "-1" and adds the alliance id. The service then
		// calls GotAlliance or DidntGetAlliance with the result.
		ObmelorDictionary<string,string> dict             = Utils.CreateCommonDictionary("-1");
		dict.Add("alliance", alliance.ToString());

		PVPCommunicationManager.Instance.StartCallService ("alliance/state", "GET", dict, GotAlliance, DidntGetAlliance);
	}

	public void GotAlliance(SimpleJSON.JSONClass json)
	{
		Debug.Log (json);
        if (controller != null)
        {
            // ShowMsg with its default delay of 0 hides the blocker and leaves its text unchanged,
            // so the reply itself is not displayed.
            controller.controller.blocker.ShowMsg(json.ToString());
        }
		allianceInfo                                    = json["data"].AsObject;

        if(MegaManagerAlliance.Instance != null)
        {
            MegaManagerAlliance.Instance.controller.allianceInfoShared  = allianceInfo;
        }

		UpdateScreen ();
	}

	public void DidntGetAlliance(string msg)
	{
		Debug.Log (msg);
        if (controller != null)
        {
            // The same delay-0 call as in GotAlliance: the blocker is hidden and the message is
            // not displayed.
            controller.controller.blocker.ShowMsg(msg);
        }
        if(rankingPanel != null)
        {
            rankingPanel.blocker.gameObject.SetActive(false);
        }
	}

    public void SendPressed(AlliancePlayer aPlayer)
    {
        // Swaps the member grid and header for the message panel; CancelSendPressed reverses the
        // swap.
        this.playersGrid.gameObject.SetActive(false);
        this.myPanelHeader.SetActive(false);
        this.alliancePlayerMessage.gameObject.SetActive(true);
        this.alliancePlayerMessage.Init(aPlayer, null, this);
    }

    public void CancelSendPressed()
    {
        this.playersGrid.gameObject.SetActive(true);
        this.myPanelHeader.SetActive(true);
        this.alliancePlayerMessage.gameObject.SetActive(false);
    }

    public AlliancePlayerSendMessagePanel alliancePlayerMessage;

    /// <summary>
    /// When there is no controller, rankingPanel must be set, or this throws.
    /// </summary>
    public void BackPressed()
    {
        if(controller != null)
        {
            controller.BackPressed();
        }
        else
        {
            rankingPanel.BackFromAlliance();
        }
    }
}
