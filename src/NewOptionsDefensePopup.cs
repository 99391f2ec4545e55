/*
 * Fills and shows the popup after a defense building upgrade. Init shows the newly unlocked
 * turret's panel with thumbnail, attack type icon, localized name, type, description and four stat
 * bars, or hides that panel when no turret was unlocked. It then lists the new turret counts in
 * the text rows and shows the points and slot lines only for positive values. Closing plays a back
 * click and deactivates the popup, and the next Init call fills it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NewOptionsDefensePopup : MonoBehaviour {

    public GameObject unlocked;
    public GameObject[] newTurretsTexts;

    public Text newPointsText;
    public Text newSlotText;

    /// <summary>
    /// Set in Awake together with the starting anchored position.
    /// </summary>
    private RectTransform _myRectT;
    private Vector2 _initPos;
    private Sprite _createdSprite;

    private void OnDestroy()
    {
        newPointsText = null;

        _myRectT = null;

        unlocked = null;
        CleanUpUtils.CleanUp(ref newTurretsTexts);
    }

    void Awake()
    {
        _myRectT = GetComponent<RectTransform>();
        _initPos = _myRectT.anchoredPosition;
    }

    /// <summary>
    /// A null or empty unlockedTurret hides the unlocked panel; any other key must exist in the
    /// description data. Every child is found by name under PanelDefensesStats, so the prefab must
    /// keep those names.
    /// </summary>
    public void Init(string unlockedTurret, ObmelorDictionary<string, int> newTurretsNumbers, int newPointsValue, int newSlots)
    {
        if (!string.IsNullOrEmpty(unlockedTurret))
        {
            unlocked.SetActive(true);
            DefensesDescriptionClass defense = GameDataManager.Instance.defensesDescritpionData[unlockedTurret];

            // Uses the same thumbnail path as the bottom panel icons; a missing texture leaves the
            // old sprite in place without any log.
            string pathToShowTurrets = "turrets/thumbs/" + unlockedTurret + PlayerManager.Instance.player.GetModelSuffix(unlockedTurret);
            Texture2D texture = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>(pathToShowTurrets);

            if (texture != null)
            {
                Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                Image image = unlocked.transform.Find("PanelDefensesStats").transform.Find("Icon").GetComponent<Image>();
                image.sprite = newSprite;
                if (_createdSprite != null)
                    Destroy(_createdSprite);
                _createdSprite = newSprite;
                image.SetNativeSize();
            }

            Image attackTypeImage = unlocked.transform.Find("PanelDefensesStats").transform.Find("IconAttack").GetComponent<Image>();
            // The attack type sprite is chosen from the localized type text. When no sprite comes
            // back the image is disabled, so no empty box shows.
            attackTypeImage.sprite = SharedImagesManagerEx.Instance.GetAttackType(LocalizationManager.Instance.GetText(defense.type));
            UIHelper.SetNativeSizeEx(attackTypeImage, EUIHelperImageSize.NativeSize, 0, 0);
            attackTypeImage.enabled = attackTypeImage.sprite != null;
            
            unlocked.transform.Find("PanelDefensesStats").transform.Find("Name").GetComponent<Text>().text = LocalizationManager.Instance.GetText(defense.name);
            unlocked.transform.Find("PanelDefensesStats").transform.Find("TypeEdit").GetComponent<Text>().text = LocalizationManager.Instance.GetText(defense.type);
            unlocked.transform.Find("PanelDefensesStats").transform.Find("Desc").GetComponent<Text>().text = LocalizationManager.Instance.GetText("tid_description_" + defense.technicalName);

            // Each stat's rating decides how many of its four bars are filled.
            SetThePower(unlocked.transform.Find("PanelDefensesStats").transform.Find("Damage").Find("Grid"), defense.damage);
            SetThePower(unlocked.transform.Find("PanelDefensesStats").transform.Find("Range").Find("Grid"), defense.range);
            SetThePower(unlocked.transform.Find("PanelDefensesStats").transform.Find("Cadency").Find("Grid"), defense.cadency);
            SetThePower(unlocked.transform.Find("PanelDefensesStats").transform.Find("Armor").Find("Grid"), defense.armor);
        }
        else
        {
            unlocked.SetActive(false);
        }

        NewTurretsInit(newTurretsNumbers);

        // Zero or less hides the line; a value of 5 shows "+5" followed by the localized points
        // label.
        if (newPointsValue > 0)
        {
            newPointsText.gameObject.SetActive(true);
            newPointsText.text = "+" + newPointsValue.ToString() + " " + LocalizationManager.Instance.GetText("tid_defense_points");
        }
        else
        {
            newPointsText.gameObject.SetActive(false);
        }


        // The slot text is fixed, and only its visibility depends on newSlots.
        if (newSlots > 0)
            newSlotText.gameObject.SetActive(true);
        else
            newSlotText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps a rating word, ignoring case, to filled bars: VERY HIGH 4, HIGH 3, MEDIUM 2, LOW 1,
    /// NONE 0. Any other text leaves the bars as they were. The match runs on the rating as the
    /// data gives it, not on its localized text. grid needs at least four children, each with Back/Fill.
    /// </summary>
    void SetThePower(Transform grid, string power)
    {
        switch (power.ToUpper())
        {
            case "VERY HIGH":
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(true);
                break;
            case "HIGH":
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
            case "MEDIUM":
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
            case "LOW":
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(true);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
            case "NONE":
                grid.GetChild(0).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(1).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(2).Find("Back").Find("Fill").gameObject.SetActive(false);
                grid.GetChild(3).Find("Back").Find("Fill").gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Fills text rows in dictionary order as "+count localized key". Entries beyond the row count
    /// are dropped, and unused rows are hidden: two entries and five rows show rows 0 and 1 and
    /// hide rows 2 to 4.
    /// </summary>
    void NewTurretsInit(ObmelorDictionary<string, int> newTurretsNumbers)
    {
        int n = 0;
        foreach (KeyValuePair<string, int> pair in newTurretsNumbers)
        {
            if (n >= newTurretsTexts.Length)
                break;

            newTurretsTexts[n].SetActive(true);
            newTurretsTexts[n].GetComponent<Text>().text = string.Format("+{0} {1}", pair.Value, LocalizationManager.Instance.GetText(pair.Key));
            n++;
        }

        for (; n < newTurretsTexts.Length; n++)
        {
            newTurretsTexts[n].SetActive(false);
        }
    }

    //Buttons
    //Output continue
    public void OnClick()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);

        // Only deactivates the popup; it stays in the scene for reuse.
        gameObject.SetActive(false);
    }
}
