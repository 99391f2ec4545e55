/*
 * Holds scene references to shared effect prefabs behind a singleton and maps rarity and category
 * values to them. GetReveal and GetStarsFx return null for any value that has no prefab, and
 * TintGlow recolours the Image components under a given object.
 */
using UnityEngine.UI;

using UnityEngine;

public class SharedEffectsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, replacing any earlier instance. OnDestroy clears it only if it still refers to
    /// the instance being destroyed.
    /// </summary>
    private static SharedEffectsManager _instance;

    public static SharedEffectsManager Instance
    {
        get { return _instance; }
    }

    public GameObject spriteGlow;

    public GameObject revealCardRare;
    public GameObject revealCardEpic;
    public GameObject revealCardLegendary;

    public GameObject proTitanPartFx;
    public GameObject eliteTitanPartFx;
    public GameObject titanAssembledFx;

    public GameObject justUnlockedSkillFx;
    public GameObject skillLevelUpFx;

    public GameObject uraniumTrailFx;
    public GameObject titaniumTrailFx;
    public GameObject creditsTrailFx;
    public GameObject xpTrailFx;

    public GameObject uraniumShineFx;
    public GameObject titaniumShineFx;
    public GameObject creditsShineFx;

    void OnDestroy()
    {
        spriteGlow = null;
        revealCardRare = null;
        revealCardEpic = null;
        revealCardLegendary = null;
        proTitanPartFx = eliteTitanPartFx  = null;

        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// GetComponentsInChildren includes obj itself and by default skips inactive children, so
    /// Images that are hidden now keep their old colour.
    /// </summary>
    public void TintGlow(ref GameObject obj, Color c)
    {
        Image[] images = obj.GetComponentsInChildren<Image>();

        foreach (Image img in images)
        {
            img.color = c;
        }
    }

    public GameObject GetReveal(TitanSubCategory rarity)
    {
        // Any other rarity falls through to null, so callers must handle a missing reveal prefab.
        switch (rarity)
        {
            case TitanSubCategory.RARE:
                return revealCardRare;
            case TitanSubCategory.EPIC:
                return revealCardEpic;
            case TitanSubCategory.LEGENDARY:
                return revealCardLegendary;
        }
        return null;
    }

    public GameObject GetStarsFx(TitanCategory category)
    {
        // Any category other than PRO or ELITE returns null.
        switch (category)
        {
            case TitanCategory.PRO:
                return proTitanPartFx;
            case TitanCategory.ELITE:
                return eliteTitanPartFx;
        }
        return null;
    }
}
