/*
 * Draws one row of a ranking, either a player row with an icon or an alliance row with a flag and
 * a member count, from one JSON entry. RankingPanel fills it through Init and gets the alliance id
 * back when the flag is pressed.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class RankingSlot : MonoBehaviour
{
    public Text lblPosition;

    public Text lblTrophies;

    public Image bg;

    public Image playerIcon;

    public Text lblName;

    public Text lblPower;

    public Image imgMembers;

    public Text lblMembers;

    public FlagConstructor flag;

    public JSONClass data;

    public Sprite[] bgs;

    private string _mapName;

    private int _level;

    public Image[] badges;

    /// <summary>
    /// Panel that filled this row, used to report flag presses.
    /// </summary>
    private RankingPanel controller;

    /// <summary>
    /// Set only by alliance rows; for other rows it keeps its previous value, starting at 0.
    /// </summary>
    private int allianceId;

    private void OnDestroy()
    {
        lblName = null;
        lblPower = null;
        data = null;
        lblName = null;
        lblPower = null;
        data = null;
        CleanUpUtils.CleanUp(ref bg);
        CleanUpUtils.CleanUp(ref bgs);
        CleanUpUtils.CleanUp(ref badges);
    }

    /// <summary>
    /// myPos is not read here. Positions 1 to 3 show badges 0 to 2 without a number, and higher
    /// positions show the number and badge 3, so position 2 shows only badges[1].
    /// </summary>
    public void Init(RankingPanel controller, int aPosition, JSONClass obj, int myPos = -1, bool isAlliance = false)
    {
        this.controller = controller;
        imgMembers.gameObject.SetActive(isAlliance);
        playerIcon.gameObject.SetActive(!isAlliance);
        flag.gameObject.SetActive(isAlliance);
        if (isAlliance)
        {
            flag.Init(new FlagAlliance(obj["flag"].Value));
            lblMembers.text = obj["members"].Value;
            allianceId = obj["alliance"].AsInt;
        }
        data = obj;
        lblPosition.text = aPosition.ToString();
        lblPosition.gameObject.SetActive(aPosition > 3);
        lblTrophies.text = obj["trophies"].AsInt.ToString();
        lblName.text = obj["name"].Value;
        badges[0].gameObject.SetActive(aPosition == 1);
        badges[1].gameObject.SetActive(aPosition == 2);
        badges[2].gameObject.SetActive(aPosition == 3);
        badges[3].gameObject.SetActive(aPosition > 3);
        // Built from the entry's player and map fields.
        _mapName = data["player"].Value + "_" + data["map"].Value;
        if (lblPower != null)
        {
            lblPower.text = data["power"].Value;
        }
        if (playerIcon != null)
        {
            playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(data["icon"].AsInt);
        }
    }

    public void PlayerIconPressed()
    {
        // Entries with no player id, such as alliance rows, open no tooltip.
        if (data["player"].AsInt != 0)
        {
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            PopupManager.Instance.ShowOffTooltip(data["player"].AsInt, data["icon"].AsInt);
        }
    }

    public void AllianceFlagPressed()
    {
        controller.AlliancePressed(allianceId);
    }
}
