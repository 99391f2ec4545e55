/*
 * Fills a ruin detail panel from a RuinInfo: resource rewards, the game-mode icon and its value,
 * reward pieces, up to two artifacts, the titan limit, allowed classes, turret thumbnails and an
 * optional pilot card. Init hides every piece and artifact slot first, and then the Set methods
 * rebuild the rest of the panel. TurretPressed reads the icon map that SetTurrets fills, so it
 * depends on Init having run. Sprites made from loaded textures belong to the panel and are
 * destroyed on each rebuild and on destroy. AttackPressed passes the ruin to the team selection
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RuinPanel: MonoBehaviour
{
    private RuinInfo ruin;

    public GameObject[] artifacts;
    public Text lblRuinlevel;
    public Text lblTitanium;
    public Text lblUranium;
    public Text lblTimeMovesTitle;
    public Text lblTime;
    public GameObject turretPrefab;
    private RuinInfo selectedRuinInfo;
    public Transform rootMaxTitans;
    public Transform rootClassesAllowed;
    public Transform rootTurrets;
    public GameObject[] pieces;
    public GameObject pilotRoot;
    public UIPilotCard pilotImg;
    public Image gameModeIcon;
    bool completed;
    /// <summary>
    /// Maps a defense name to the thumbnail shown for it, so TurretPressed can reuse the same
    /// sprite in the stats panel.
    /// </summary>
    ObmelorDictionary<string, Sprite> iconsTurrets;
    List<Sprite> createdSprites = new List<Sprite>();

    private void OnDestroy()
    {
        ruin = null;
        lblRuinlevel = null;
        lblTitanium = null;
        lblUranium = null;
        lblTimeMovesTitle = null;
        lblTime = null;
        turretPrefab = null;
        selectedRuinInfo = null;
        rootMaxTitans = null;
        rootClassesAllowed = null;
        rootTurrets = null;
        pilotRoot = null;
        pilotImg = null;

        // The sprites were made at runtime by Sprite.Create, so they are destroyed here
        // explicitly.
        DestroyCreatedSprites();

        CleanUpUtils.CleanUp(ref artifacts);
		CleanUpUtils.CleanUp(ref pieces);
        CleanUpUtils.CleanUp(ref gameModeIcon);
    }

    public void Init(RuinInfo aRuinInfo)
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            pieces[i].SetActive(false);
        }

        for (int i = 0; i < artifacts.Length; i++)
        {
            artifacts[i].SetActive(false);
        }

        ruin = aRuinInfo;
        lblRuinlevel.text = aRuinInfo.levelData.levelCustomName;

        int uranium = aRuinInfo.uranium;
        int titanium = aRuinInfo.titanium;

        // A completed ruin shows the fixed map reward for its level instead of the amounts stored
        // on the RuinInfo.
        if (aRuinInfo.completed)
        {
            MapRewards mapRewards = GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][ruin.levelId];
            titanium = mapRewards.t;
            uranium = GameDataManager.Instance.mapRewardsData[MapRewardsType.ANY_OTHER][ruin.levelId].u;
        }
       
        lblTitanium.text = Tools.GetFormatedNumberString(titanium);
        lblUranium.text = Tools.GetFormatedNumberString(uranium);

        completed = aRuinInfo.completed;

        // Tactical mode takes priority, then destroy-all mode, then timed mode; each mode picks
        // its own icon and fills lblTime with moves, energy generators or a clock.
        if (aRuinInfo.levelData.tacticalModeMoves > 0)
        {
            gameModeIcon.sprite = SharedImagesManagerEx.Instance.GetGameModIcon(1);    
            lblTime.text = aRuinInfo.levelData.tacticalModeMoves.ToString();
        } else
        {
            if (aRuinInfo.levelData.destroyAllMode)
            {
                gameModeIcon.sprite = SharedImagesManagerEx.Instance.GetGameModIcon(2);
                lblTime.text = SaveLoadManager.GetEnergyGeneratorsNumberThisLevel(aRuinInfo.levelId.ToString()).ToString();
            } else
            {
                gameModeIcon.sprite = SharedImagesManagerEx.Instance.GetGameModIcon(0);
                // Formats the time as minutes:seconds with seconds padded to two digits, e.g. 125
                // becomes "2:05".
                lblTime.text = string.Format("{0}:{1}", Mathf.FloorToInt(ruin.levelData.time / 60), (Mathf.FloorToInt(ruin.levelData.time % 60).ToString().PadLeft(2, '0')));
            }
        }

        UIHelper.SetNativeSizeEx(gameModeIcon, EUIHelperImageSize.NativeSize);

        selectedRuinInfo = aRuinInfo;

		// A boss piece reward fills slot 2 alone; otherwise the first levelData.pieces slots are
		// switched on.
		if (aRuinInfo.pieceReward != null && aRuinInfo.pieceReward.ToString() != "[]")
        {
            pieces[2].SetActive(true);
            pieces[2].transform.Find("Card").GetComponent<CardPiece>().Init(RandomPartCreator.GetDefinedTitanPartBoss(aRuinInfo.pieceReward));
        }
        else
        {
            for (int i = 0; i < aRuinInfo.levelData.pieces; i++)
            {
                pieces[i].SetActive(true);
            }
        }

        int index = 0;

        List<Artifact> aList = new List<Artifact>();

        // Artifacts are flattened across rarity groups in enumeration order before slots are
        // filled.
        foreach (KeyValuePair<ArtifactRarity, List<Artifact>> a in aRuinInfo.GetArtifacts())
        {
            foreach (Artifact artifact in a.Value)
            {
                aList.Add(artifact);
            }
        }

        foreach (Artifact artifact in aList)
        {
            artifacts[index].SetActive(true);
            artifacts[index].GetComponent<ArtifactIcon>().Init(artifact);
            index++;
            // Only two artifact slots are filled; any further artifacts are not shown.
            if (index == 2)
            {
                break;
            }
        }

        SetMaxTitans();
        SetClassesAllowed();
        SetTurrets();
        SetPilot();
    }

    public void SetMaxTitans()
    {
        rootMaxTitans.Find("Text").GetComponent<Text>().text = "x" + ruin.maxTitans;
    }

    public void SetClassesAllowed()
    {
        foreach (Transform titanClass in rootClassesAllowed)
        {
            TitanClass tc = titanClass.GetComponent<TitanClassData>().titanClass;
            // Each class icon child is visible only if its TitanClassData class is in the level's
            // allowed list.
            titanClass.gameObject.SetActive(ruin.levelData.allowedClasses.Contains(tc));
        }
    }

    public void TurretPressed(ObjectID id)
    {
        PanelDefensesStatsControl.instance.initStatsPanel(GameDataManager.Instance.defensesDescritpionData[id.defenseName], iconsTurrets[id.defenseName], null, true, id.GetComponent<RectTransform>());
    }

    public void SetPilot()
    {
        LevelGeneratorData levelGenerator = GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][ruin.levelId];

        if (levelGenerator.pilotsCardsChances.Count > 0)
        {
            // Init runs once per key, in enumeration order, so the card gets the last key's
            // values.
            foreach (string pilotId in levelGenerator.pilotsCardsChances.Keys)
            {
                pilotImg.Init(pilotId, 1, false);
            }

            // The card looks available only if the player can still be given it and this map is
            // not yet in the player's available PVE maps.
            pilotImg.SetAvailable(PlayerManager.Instance.player.CanGiveCard(ruin.levelId) && !PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(ruin.levelId));
        }

        // The whole pilot section is hidden when the level has no pilot card chances.
        pilotRoot.gameObject.SetActive(levelGenerator.pilotsCardsChances.Count > 0);
    }

    void SetTurrets()
    {
        // Sprites from the previous build are released before the icon map is replaced.
        DestroyCreatedSprites();
        iconsTurrets = new ObmelorDictionary<string, Sprite>();

        foreach (Transform item in rootTurrets)
        {
            // Only active children are destroyed; inactive children under rootTurrets stay.
            if (item.gameObject.activeSelf)
            {
                GameObject.Destroy(item.gameObject);
            }
        }

		ObmelorDictionary<string, int> turrets = SaveLoadManager.GetTurretsFromThisLevel(ruin.levelId.ToString());

        foreach (KeyValuePair<string, int> kp in turrets)
        {
            // Turrets with a count of zero or less get no thumbnail.
            if (kp.Value > 0)
            {
                var turret = ObjectsInstantiator.LoadObject(turretPrefab);
                turret.SetActive(true);
                turret.GetComponent<ObjectID>().defenseName = kp.Key;

                Image image = turret.GetComponentInChildren<Image>();
                // The thumbnail path adds a per-level model suffix to the defense name.
                string path = "turrets/thumbs/" + kp.Key + GameDataManager.Instance.GetPVEModelSuffix(kp.Key, ruin.level, ruin.levelId);

                var texture = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>(path);

                // If no texture loads, the image keeps the prefab's sprite, and that sprite is
                // recorded for TurretPressed.
                if (texture != null)
                {
                    Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
                    // Tracked so that DestroyCreatedSprites can free the sprite on the next
                    // rebuild or on destroy.
                    createdSprites.Add(sprite);
                    image.sprite = sprite;
                    image.SetNativeSize();
                }

                iconsTurrets.Add(kp.Key, image.sprite);

                turret.transform.SetParent(rootTurrets);
                turret.transform.localScale = Vector3.one;
                // Only z is reset to 0; x and y stay as the prefab set them.
                turret.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(turret.GetComponent<RectTransform>().anchoredPosition3D.x, turret.GetComponent<RectTransform>().anchoredPosition3D.y, 0f);
                image.transform.localScale = Vector3.one * 0.4f;
            }
        }
    }

    private void DestroyCreatedSprites()
    {
        for (int i = 0; i < createdSprites.Count; i++)
        {
            if (createdSprites[i] != null)
            {
                GameObject.Destroy(createdSprites[i]);
            }
        }
        createdSprites.Clear();
    }

    public void AttackPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        SingleMapController.instance.StartSelectTeamPopup(selectedRuinInfo);

        // The panel hides itself after handing the ruin to the team popup.
        gameObject.SetActive(false);
    }

    public void ClosePressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);

        gameObject.SetActive(false);
    }
}
