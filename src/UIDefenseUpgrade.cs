/*
 * Shows one evolution slot of a defense tile: an icon chosen by the stat the evolution raises, a
 * "points/max" label, and frames that switch to their full variants once the points reach the
 * maximum. Init stores the evolution data, controller and owning UIDefense. It grays out the
 * images when the player has no points in this evolution, puts the tile's toggle into the
 * controller's group, and then calls Refresh. Refresh reads the points again from the player's
 * saved defenses, so it stays correct after an upgrade without a new Init call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDefenseUpgrade : MonoBehaviour
{
    public Image levelFrame;
    public Image baseFrame;
    public Sprite fullLevelFrameSpr;
    public Sprite LevelFrameSpr;
    public Sprite fullBaseFrameSpr;
    public Sprite baseFrameSpr;
    public Image img;
    public Image[] images;

    public Text lblLevel;

    [HideInInspector]
    public DefenseEvoData evolutionData;

    private DefenseEvolutionController controller;
    public UIDefense uiDefense;

    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref levelFrame);
        CleanUpUtils.CleanUp(ref baseFrame);
        fullLevelFrameSpr = null;
        LevelFrameSpr = null;
        fullBaseFrameSpr = null;
        baseFrameSpr = null;
        CleanUpUtils.CleanUp(ref img);
        CleanUpUtils.CleanUp(ref images);
        lblLevel = null;
        controller = null;
        uiDefense = null;
        evolutionData = null;
    }
    public void Init(DefenseEvoData aEvolutionData, int points, DefenseEvolutionController aController, UIDefense aUIDefense)
    {
        controller = aController;
        evolutionData = aEvolutionData;
        uiDefense = aUIDefense;
        string typeImage = string.Empty;

        // Only the first non-zero stat, checked in the order armor, dps, bonus, range, picks the
        // suffix. Bonus and "no stat set" both give an empty suffix. For turret "mortar" with
        // armor 5 the icon is "mortar_armor_bonus"; with only a bonus it is "mortar_bonus".
        if (evolutionData.armor != 0)
        {
            typeImage = "_armor";
        }
        else if (evolutionData.dps != 0)
        {
            typeImage = "_damage";
        }
        else if (evolutionData.bonus != 0)
        {
            typeImage = string.Empty;
        }
        else if (evolutionData.range != 0)
        {
            typeImage = "_range";
        }

        string imageName = string.Format("{0}{1}_bonus", aEvolutionData.turret, typeImage);
        Texture2D tex = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>("turrets/bonuses/" + imageName);
        if (tex != null)
        {
            Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            img.sprite = spr;

        }
        else
        {
            Debug.Log("Missing turrets/bonuses/" + imageName);

        }
        foreach (Image i in images)
        {
            // A points value below zero means this evolution is not reached. Every listed image
            // then gets the disabled material; otherwise the material is cleared.
            i.material = points<0 ?  SharedImagesManagerEx.Instance.disabledUI : null;
        }
        GetComponentInChildren<Toggle>().group = controller.toggleGroup;
        // The toggle starts off each time Init runs, so no slot is left selected from an earlier
        // tile.
        GetComponentInChildren<Toggle>().isOn = false;
        Refresh();
    }

    public void Pressed()
    {
        controller.UpgradePressed(this);
    }
    public void Refresh()
    {
        int currentPoint = -1;
        if (PlayerManager.Instance.player.defenses.ContainsKey(evolutionData.turret))
        {
            PlayerDefenseInfo defense = PlayerManager.Instance.player.defenses[evolutionData.turret];
            // evo numbers start at 1, so evolution 2 reads index 1 and needs at least two entries
            // in the list.
            if (evolutionData.evo <= defense.evos.Count)
            {
                currentPoint = defense.evos[evolutionData.evo-1];
            }
        }
        // -1 is shown as 0. With 3 of 5 points the label reads "3/5".
        lblLevel.text = string.Format("{0}/{1}", currentPoint < 0 ? 0 : currentPoint, evolutionData.pointsMax);

        if(currentPoint >= evolutionData.pointsMax)
        {
            levelFrame.sprite = fullLevelFrameSpr;
            baseFrame.sprite = fullBaseFrameSpr;
        }
        else
        {
            levelFrame.sprite = LevelFrameSpr;
            baseFrame.sprite = baseFrameSpr;
        }
    }
}
