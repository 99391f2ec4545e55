/*
 * Renders one help row: a name, an icon or stars for its kind, and a yes or no mark for each of
 * the three crafting tiers. Each Init method shows its matching root group, hides the others, and
 * checks the game data's chance tables 0, 1 and 2 for a positive value. SetYesNoIcons then shows
 * exactly one of the yes or no marks in each column.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIForgeHelpSlot : MonoBehaviour {
    public Text lblName; 
    public GameObject fullStars;
    public Image imgPilot;
    public Image imgRarity;

    public GameObject rootQuality;
    public GameObject rootRarity;
    public GameObject rootPilot;
    public GameObject rootArtifact;
    public GameObject[] imgYes;
    public GameObject[] imgNo;

    public void InitQuality(TitanCategory cat)
    {
        lblName.text = LocalizationManager.Instance.GetText(cat);
        Utils.SetStarsByCategory(fullStars, cat);

        rootQuality.SetActive(true);
        rootRarity.SetActive(false);
        rootPilot.SetActive(false);
        rootArtifact.SetActive(false);


        bool probabilityMax = false;
        bool probabilityMid = false;
        bool probabilityMin = false;

        // A tier column is yes when at least one titan of this category has a positive chance in
        // it; a titan id missing from a tier's table counts as no.
        foreach (TitanCollectionData titan in GameDataManager.Instance.titanTypes.Values)
        {
            if (titan.category != cat) continue;
            string titId = titan.id.ToString();

            probabilityMax = probabilityMax || (GameDataManager.Instance.collectionChances[0].ContainsKey(titId) && (GameDataManager.Instance.collectionChances[0][titId] > 0));
            probabilityMid = probabilityMid || (GameDataManager.Instance.collectionChances[1].ContainsKey(titId) && (GameDataManager.Instance.collectionChances[1][titId] > 0));
            probabilityMin = probabilityMin || (GameDataManager.Instance.collectionChances[2].ContainsKey(titId) && (GameDataManager.Instance.collectionChances[2][titId] > 0));
        }

        

        SetYesNoIcons(probabilityMax, probabilityMid, probabilityMin);
    }

    public void InitRarity(TitanSubCategory subcat)
    {
        lblName.text = LocalizationManager.Instance.GetText(string.Format("tid_{0}", subcat.ToString().ToLower()));

        rootQuality.SetActive(false);
        rootRarity.SetActive(true);
        rootPilot.SetActive(false);
        rootArtifact.SetActive(false);


        // Rarity and artifact rows share the rarity root and take their tint from the same color
        // table, indexed by the enum value.
        imgRarity.color = Constants.colors[(int)subcat];

        // The lowercase enum name is used as the key; the key is indexed directly here, with no
        // ContainsKey check.
        bool probabilityMax = GameDataManager.Instance.rarityChances[0][subcat.ToString().ToLower()] > 0;
        bool probabilityMid = GameDataManager.Instance.rarityChances[1][subcat.ToString().ToLower()] > 0;
        bool probabilityMin = GameDataManager.Instance.rarityChances[2][subcat.ToString().ToLower()] > 0;


        SetYesNoIcons(probabilityMax, probabilityMid, probabilityMin);
    }

    public void InitPilot(string pilot)
    {
        lblName.text = LocalizationManager.Instance.GetText(string.Format("tid_pilot_{0}_name", pilot));

        rootQuality.SetActive(false);
        rootRarity.SetActive(false);
        rootPilot.SetActive(true);
        rootArtifact.SetActive(false);


        imgPilot.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilot, true);

        bool probabilityMax = GameDataManager.Instance.cardChances[0][pilot] > 0;
        bool probabilityMid = GameDataManager.Instance.cardChances[1][pilot] > 0;
        bool probabilityMin = GameDataManager.Instance.cardChances[2][pilot] > 0;

        // double height for pilot
        GetComponent<LayoutElement>().preferredHeight = GetComponent<LayoutElement>().preferredHeight * 2;


        SetYesNoIcons(probabilityMax, probabilityMid, probabilityMin);
    }

    public void InitArtifact(ArtifactRarity rarity)
    {
        lblName.text = LocalizationManager.Instance.GetText(string.Format("tid_artifact_{0}", rarity.ToString().ToLower()));

        rootQuality.SetActive(false);
        rootRarity.SetActive(true);
        rootPilot.SetActive(false);
        rootArtifact.SetActive(false);


        imgRarity.color = Constants.colors[(int)rarity];

        bool probabilityMax = GameDataManager.Instance.artifactChances[0][rarity.ToString().ToLower()] > 0;
        bool probabilityMid = GameDataManager.Instance.artifactChances[1][rarity.ToString().ToLower()] > 0;
        bool probabilityMin = GameDataManager.Instance.artifactChances[2][rarity.ToString().ToLower()] > 0;


        SetYesNoIcons(probabilityMax, probabilityMid, probabilityMin);
    }

    /// <summary>
    /// h1 to h3 map to columns 0 to 2, which are tiers 0 to 2 of the chance tables.
    /// </summary>
    public void SetYesNoIcons(bool h1, bool h2, bool h3)
    {
        imgYes[0].SetActive(h1);
        imgYes[1].SetActive(h2);
        imgYes[2].SetActive(h3);

        imgNo[0].SetActive(!h1);
        imgNo[1].SetActive(!h2);
        imgNo[2].SetActive(!h3);
    }
}
