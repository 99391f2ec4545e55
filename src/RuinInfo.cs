/*
 * Controls one ruin on the PVE map. Init stores the level data, first-time rewards, costs and boss
 * flags. It then builds screen-space widgets under the panel3D child for the ruin's level (level -
 * 1) and hides the pilot, piece and artifact tooltips. Each Show method reveals one tooltip and
 * hides the others. UpdateTooltipsPosition re-projects them all and tells the medal whether any is
 * visible. OnMouseUp forwards a click to SingleMapController only when no blocking popup, chat or
 * tutorial is open.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;


public class RuinInfo : MonoBehaviour
{
    public GameObject ruinNamePrefab;
    public GameObject medal;
    [HideInInspector]
    public bool isBoss;
    [HideInInspector]
    public int bossId;
    [HideInInspector]
    public Transform mySector;
    /// <summary>
    /// Set in Init to the panel3D child for this ruin's level, the same parent every widget here is
    /// placed under. It stays unset when no SingleMapController exists.
    /// </summary>
    public Transform mySectorUI;
    [HideInInspector]
    public GameObject pilotTooltip;
    /// <summary>
    /// Holds reward_cards_chances from Init's data. InitPilot uses only its first key.
    /// </summary>
    public JSONClass pilotReward;
    [HideInInspector]
    public GameObject pieceTooltip;
    [HideInInspector]
    public GameObject fullVictoryTooltip;
    [HideInInspector]
    public GameObject artifactTooltip;
    /// <summary>
    /// Holds the first entry of reward_pieces, or null when that array is empty or the ruin is
    /// already completed.
    /// </summary>
    public JSONClass pieceReward;
    [HideInInspector]
    public bool tutorial = false;
    public int levelId;
    public LineRenderer line;
    /// <summary>
    /// The level is 1-based, because level - 1 selects the panel3D child. A value of 0 would ask
    /// for child -1.
    /// </summary>
    public int level;
    public int numInLevel;
    [HideInInspector]
    public int maxTitans;
    [HideInInspector]
    public int titanium;
    [HideInInspector]
    public int uranium;
    [HideInInspector]
    public int cost_titanium;
    [HideInInspector]
    public int cost_uranium;
    public Image baseImage;
    public Image lightsImage;

    public bool completed = false;
    public int medals = 0;

    public float alphaSpeed = 1.0f; //How fast the lights blink
    public float movementSpeed = 1.0f; //How fast the base moves
    public float verticalMovement = 50.0F; //How far the base moves

    public RuinName ruinName;

    public LevelGeneratorData levelData;

    /// <summary>
    /// Maps each rarity to the artifacts this ruin grants. Init rebuilds it with an empty list for
    /// each of the six rarities.
    /// </summary>
    ObmelorDictionary<ArtifactRarity, List<Artifact>> artifacts;

    void OnDestroy()
    {
        line = null;

        levelData = null;

        ruinNamePrefab = null;
        medal = null;
        mySector = null;
        mySectorUI = null;
        pilotTooltip = null;
        pilotReward = null;
        pieceTooltip = null;
        artifactTooltip = null;
        pieceReward = null;
        ruinName = null;

        // Every reference is dropped here. The artifact map and both images go through
        // CleanUpUtils instead of being set to null.
        CleanUpUtils.CleanUp(ref artifacts);

        CleanUpUtils.CleanUp(ref baseImage);

        CleanUpUtils.CleanUp(ref lightsImage);
    }

    /// <summary>
    /// Spawns the boss icon under the level's panel, aims it at this ruin and positions it before
    /// Init(bossId) and activation.
    /// </summary>
    public void InitBoss()
    {
        if (!isBoss)
            return;

        if (completed)
            return; // No queremos que salgan los hammer del boss que ya fue derrotado
        
        GameObject ob = ObjectsInstantiator.LoadObject(SingleMapController.instance.bossIconPrefab, Vector3.zero, Quaternion.identity);
        ob.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level-1));
        ob.transform.localScale = Vector3.one;
        ob.GetComponent<BossIcon>().target = transform;
        ob.GetComponent<BossIcon>().updatePosition();

        ob.GetComponent<BossIcon>().Init(bossId);
        ob.SetActive(true);
    }

    /// <summary>
    /// The label is told whether any medal has been earned. Moving it to the first sibling makes it
    /// draw beneath the other widgets in the same level panel.
    /// </summary>
    public void InitName()
    {
        GameObject ob = ObjectsInstantiator.LoadObject(ruinNamePrefab, Vector3.zero, Quaternion.identity);
        ob.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level-1));
        ob.transform.localScale = Vector3.one * 1;       
        ruinName = ob.GetComponent<RuinName>();
        ruinName.target = transform;
        ruinName.updatePosition();
        // levelData must already be set, because its custom name is read here; Init assigns it
        // before calling this.
        ruinName.Init(levelData.levelCustomName, medals > 0);

        ob.transform.SetAsFirstSibling();

        ob.SetActive(true);

        if (levelId == 5)
        {
            ob.name = "ruin_05";
        }
    }
   
    /// <summary>
    /// This is the regular-ruin counterpart of InitBoss. Note that the RuinIcon's sprite pair is
    /// chosen from level, not levelId.
    /// </summary>
    public void InitNoBoss()
    {
        if (isBoss)
            return;

        GameObject ob = ObjectsInstantiator.LoadObject(SingleMapController.instance.ruinIconPrefab, Vector3.zero, Quaternion.identity);
        ob.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
        ob.transform.localScale = Vector3.one;
        ob.GetComponent<RuinIcon>().target = transform;
        ob.GetComponent<RuinIcon>().updatePosition();

        ob.GetComponent<RuinIcon>().Init(level);
        ob.SetActive(true);
    }

    /// <summary>
    /// Picks the first artifact of the lowest rarity that has any, checking POOR first and
    /// LEGENDARY last. For example, with no POOR or COMMON entries but two RARE ones, the first
    /// RARE artifact is shown. No tooltip is made when every list is empty. artifacts is read
    /// directly, so Init must have filled it first.
    /// </summary>
    public void InitArtifactTooltip()
    {
        if (isBoss)
            return;
        
        Artifact selected = null;

        if (artifacts.ContainsKey(ArtifactRarity.POOR) && artifacts[ArtifactRarity.POOR].Count > 0)
        {
            selected = artifacts[ArtifactRarity.POOR][0];
        }
        else if (artifacts.ContainsKey(ArtifactRarity.COMMON) && artifacts[ArtifactRarity.COMMON].Count > 0)
        {
            selected = artifacts[ArtifactRarity.COMMON][0];
        }
        else if (artifacts.ContainsKey(ArtifactRarity.UNCOMMON) && artifacts[ArtifactRarity.UNCOMMON].Count > 0)
        {
            selected = artifacts[ArtifactRarity.UNCOMMON][0];
        }
        else if (artifacts.ContainsKey(ArtifactRarity.RARE) && artifacts[ArtifactRarity.RARE].Count > 0)
        {
            selected = artifacts[ArtifactRarity.RARE][0];
        }
        else if (artifacts.ContainsKey(ArtifactRarity.EPIC) && artifacts[ArtifactRarity.EPIC].Count > 0)
        {
            selected = artifacts[ArtifactRarity.EPIC][0];
        }
        else if (artifacts.ContainsKey(ArtifactRarity.LEGENDARY) && artifacts[ArtifactRarity.LEGENDARY].Count > 0)
        {
            selected = artifacts[ArtifactRarity.LEGENDARY][0];
        }


        if (selected == null)
            return;
        
        artifactTooltip = ObjectsInstantiator.LoadObject(SingleMapController.instance.artifactToolTipPrefab, Vector3.zero, Quaternion.identity);
        artifactTooltip.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
        // 0.75 * 0.8 gives a uniform scale of 0.6.
        artifactTooltip.transform.localScale = Vector3.one * 0.75f * 0.8f;
        artifactTooltip.GetComponent<ArtifactTooltip>().Init(transform, selected);
    }

    /// <summary>
    /// Skipped for bosses, for an empty chance list, or when the player's PVE_MODE map entries
    /// already contain this levelId.
    /// </summary>
    public void InitPilot()
    {
        if (isBoss)
            return;

        if (pilotReward.Count == 0)
            return;

        if (PlayerManager.Instance.player.availablePveMaps[GlobalVariables.Map.PVE_MODE].ContainsKey(levelId))
        {
            return;
        }

        // The loop breaks after its first pass, so only the first pilot key ever gets a card.
        foreach (var dic in pilotReward)
        {
            pilotTooltip = ObjectsInstantiator.LoadObject(SingleMapController.instance.pilotTooltipPrefab, Vector3.zero, Quaternion.identity);
            pilotTooltip.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
            pilotTooltip.transform.localScale = Vector3.one * 0.75f * 0.8f;
            pilotTooltip.GetComponent<UIPilotCard>().Init(dic.Key, 1, false);
            // Availability comes from CanGiveCard(levelId). RefreshPilotCard re-applies the same
            // check later.
            pilotTooltip.GetComponent<UIPilotCard>().SetAvailable(PlayerManager.Instance.player.CanGiveCard(levelId));
            
            pilotTooltip.GetComponent<UIPilotCard>().target = transform;
            pilotTooltip.GetComponent<UIPilotCard>().updatePosition();
            // The card's own updatePosition result is then overwritten with a point 100 units
            // above the ruin's screen position, the same offset UpdateTooltipsPosition uses.
            Vector2 pos = Tools.GetScreenPositionFromWorldPosition(gameObject.transform.position);
            pilotTooltip.GetComponent<RectTransform>().anchoredPosition = pos + Vector2.up * 100;
            // As the last sibling, the card draws on top of the level panel's other widgets.
            pilotTooltip.transform.SetAsLastSibling();
            break;
        }
    }

    public void InitPiece(JSONClass piece)
    {       
        if (isBoss)
            return;

        if(SingleMapController.instance == null)
        {
            return;
        }

        // A completed ruin has a null pieceReward, so it gets no piece tooltip through this check.
        if (piece == null || piece.Count == 0)
            return;

        pieceTooltip = ObjectsInstantiator.LoadObject(SingleMapController.instance.pieceTooltipPrefab, Vector3.zero, Quaternion.identity);
        pieceTooltip.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
        pieceTooltip.transform.localScale = Vector3.one * 0.8f;
        pieceTooltip.GetComponent<PieceTooltip>().Init(transform, piece);
        pieceTooltip.GetComponent<PieceTooltip>().updatePosition();


    }

    /// <summary>
    /// Follows the same spawn pattern as InitPiece but carries no reward data. ShowPiece and
    /// HidePiece toggle it together with the piece tooltip.
    /// </summary>
    public void InitFullVictoryTooltip()
    {
        if (isBoss)
            return;

        if (SingleMapController.instance == null)
        {
            return;
        }

        fullVictoryTooltip = ObjectsInstantiator.LoadObject(SingleMapController.instance.fullVictoryTooltipPrefab, Vector3.zero, Quaternion.identity);
        fullVictoryTooltip.transform.SetParent(SingleMapController.instance.panel3D.transform.GetChild(level - 1));
        fullVictoryTooltip.transform.localScale = Vector3.one * 0.8f;
        fullVictoryTooltip.GetComponent<FullVictoryTooltip>().Init(transform);
        fullVictoryTooltip.GetComponent<FullVictoryTooltip>().updatePosition();
    }

    /// <summary>
    /// Both artifacts are ignored. The result comes only from two random ints in 0 to 9; for
    /// example, drawing 3 and then 7 returns -1.
    /// </summary>
    public int CompareRandomArtifacts(Artifact a, Artifact b)
    {

        return UnityEngine.Random.Range(0, 10).CompareTo(UnityEngine.Random.Range(0, 10));

    }

    public ObmelorDictionary<ArtifactRarity, List<Artifact>> GetArtifacts()
    {
        // This creates an empty map without rarity keys when Init has not built one yet.
        if (artifacts == null)
        {
            artifacts = new ObmelorDictionary<ArtifactRarity, List<Artifact>>();
        }

        return artifacts;
    }

    public void Init(string aName, int aId, int pLevel, SimpleJSON.JSONClass data, LevelGeneratorData aLevelData, bool aCompleted, int aMedals, bool isBossValue, int bossIdValue)
    {
        // Tutorial ruins return at once, so every field keeps its inspector value and no widgets
        // are created.
        if (tutorial)
            return;

        completed = aCompleted;
        medals = aMedals;
        bool allRuinsView = false;

        isBoss = isBossValue;
        bossId = bossIdValue;

        // Order matters below. levelData, levelId and level must be set before InitName, the
        // reward lookups and panel indexing, and artifacts must be filled before
        // InitArtifactTooltip.
        levelData = aLevelData;

        levelId = aId;
        level = pLevel;

        if (ruinNamePrefab != null)
        {
            InitName();
        }

        JSONArray r = data["reward_pieces"].AsArray;
        // r[0] is read only when the array is non-empty. A completed ruin with two pieces still
        // gets null.
        pieceReward = (r.Count <= 0 || completed) ? null : r[0].AsObject;
        pilotReward = data["reward_cards_chances"].AsObject;




        // Both amounts come from the FIRST_TIME entry keyed by this levelId.
        titanium = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][levelId].t;

        uranium = GameDataManager.Instance.mapRewardsData[MapRewardsType.FIRST_TIME][levelId].u;

        if (isBoss)
        {
            InitBoss();
        }

        maxTitans = levelData.maxTitans;

        cost_titanium = levelData.titaniumCost;

        cost_uranium = levelData.uraniumCost;

        if (SingleMapController.instance != null)
        {
            mySectorUI = SingleMapController.instance.panel3D.transform.GetChild(level - 1);
        }

        numInLevel = levelId;

        // The map is rebuilt on every Init with all six rarity keys present, so in
        // InitArtifactTooltip only each list's Count decides.
        artifacts = new ObmelorDictionary<ArtifactRarity, List<Artifact>>();

        artifacts[ArtifactRarity.POOR] = new List<Artifact>();
        artifacts[ArtifactRarity.COMMON] = new List<Artifact>();
        artifacts[ArtifactRarity.UNCOMMON] = new List<Artifact>();
        artifacts[ArtifactRarity.RARE] = new List<Artifact>();
        artifacts[ArtifactRarity.EPIC] = new List<Artifact>();
        artifacts[ArtifactRarity.LEGENDARY] = new List<Artifact>();

        JSONClass level_dict = GameDataManager.Instance.levelArtifacts[GlobalVariables.Map.PVE_MODE][levelId];

        // Each key of reward_artifact is compared in lower case against the rarity names and adds
        // one Artifact of that rarity. For example, the keys "Rare" and "EPIC" add one RARE and
        // one EPIC. Unknown keys are ignored, and the values are never read.
        foreach (var ar in level_dict["reward_artifact"].AsObject)
        {
            if (ar.Key.ToLower() == ArtifactRarity.POOR.ToString().ToLower())
            {
                artifacts[ArtifactRarity.POOR].Add(new Artifact(ArtifactRarity.POOR));
            }
            else if (ar.Key.ToLower() == ArtifactRarity.COMMON.ToString().ToLower())
            {
                artifacts[ArtifactRarity.COMMON].Add(new Artifact(ArtifactRarity.COMMON));
            }
            else if (ar.Key.ToLower() == ArtifactRarity.UNCOMMON.ToString().ToLower())
            {
                artifacts[ArtifactRarity.UNCOMMON].Add(new Artifact(ArtifactRarity.UNCOMMON));
            }
            else if (ar.Key.ToLower() == ArtifactRarity.RARE.ToString().ToLower())
            {
                artifacts[ArtifactRarity.RARE].Add(new Artifact(ArtifactRarity.RARE));
            }
            else if (ar.Key.ToLower() == ArtifactRarity.EPIC.ToString().ToLower())
            {
                artifacts[ArtifactRarity.EPIC].Add(new Artifact(ArtifactRarity.EPIC));
            }
            else if (ar.Key.ToLower() == ArtifactRarity.LEGENDARY.ToString().ToLower())
            {
                artifacts[ArtifactRarity.LEGENDARY].Add(new Artifact(ArtifactRarity.LEGENDARY));
            }
        }

        if (allRuinsView)
            DrawLineToNextRuin(SingleMapController.ruins);

        InitPilot();

        InitPiece(pieceReward);

        InitArtifactTooltip();

        // The tooltips are created and then hidden at once; they appear only through the Show
        // methods.
        HidePilot();
        HidePiece();
        HideArtifact();
    }

    public void DrawLineToNextRuin(List<RuinInfo> ruins)
    {
        // This ruin must be in the list and not last, or index + 1 falls outside the list.
        int index = ruins.IndexOf(this);

        line.enabled = true;
        line.SetPosition(0, transform.position);
        line.SetPosition(1, ruins[index + 1].transform.position);
    }

    /// <summary>
    /// Returns a new list of every ruin whose level matches this one, including this ruin itself.
    /// </summary>
    public List<RuinInfo> GetMyLevelAllRuins(List<RuinInfo> ruins)
    {
        List<RuinInfo> retorno = new List<RuinInfo>();

        foreach (var y in ruins)
        {
            if (y.level == level)
                retorno.Add(y);
        }

        return retorno;
    }

    void Popup()
    {
        //Avoid weird errors when pressing really fast!
        if (GetComponent<iTween>() != null)
            return;

        // Scale is reset to one, then the ruin springs back from a z scale of 1.75 over 0.8
        // seconds. Ignoring time scale lets the tween play even while Time.timeScale is zero.
        Vector3 originalScale = new Vector3(1, 1, 1);
        transform.localScale = originalScale;
        iTween.ScaleFrom(gameObject, iTween.Hash("time", 0.8f, "scale", new Vector3(originalScale.x, originalScale.y, originalScale.z * 1.75f),
            "easetype", iTween.EaseType.easeOutElastic, "ignoretimescale", true));
    }

    /// <summary>
    /// Unity calls this on mouse release over this object's collider. Each check returns when its
    /// UI layer is open or active: the map lock, the goals popup, a current popup or the popup
    /// canvas, the tutorial pilot popup, team selection, the speech bubble, the battle end screen,
    /// chat, messages, the ruin panel, or a battle tutorial. Only when every check passes does the
    /// ruin bounce and notify the controller.
    /// </summary>
    void OnMouseUp()
    {
        if (SingleMapController.instance.locked.activeSelf)
            return;

        if (GoalsManager.instance.popupAllGoals.gameObject.activeInHierarchy)
            return;

        if ((PopupManager.Instance.currentPopup.Count > 0) && (PopupManager.Instance.currentPopup[0].gameObject.activeInHierarchy))
            return;       

        if (PopupManager.Instance.canvas.gameObject.activeInHierarchy)
            return;

        if (TutorialManager.instance.pilotPopupControl.gameObject.activeInHierarchy)
            return;

        if (SingleMapController.instance.selectTeamPopup != null)
            return;

        if (BoobsSpeachControl.instance.active)
            return;

        if (AutoBattleControl.instance.endScreen.gameObject.activeInHierarchy)
            return;

        if (ChatManager.Instance.chatController.opened)
            return;

        if (ChatManager.Instance.messagesController.gameObject.activeSelf)
            return;

        if (SingleMapController.instance.ruinPanel.gameObject.activeSelf)
            return;

        if (TutorialManager.instance.activeBattleTutorial != BattleTutorialType.NONE)
            return;

        Popup();

        SingleMapController.instance.ButtonPressed(this);
    }

    /// <summary>
    /// The piece and artifact tooltips are hidden regardless, so after this call only the pilot
    /// card can be showing.
    /// </summary>
    public void ShowPilot()
    {
        if (pilotTooltip != null)
        {
            pilotTooltip.gameObject.SetActive(true);

           UpdateTooltipsPosition();
        }


        HidePiece();
        HideArtifact();
    }

    public void HidePilot()
    {
        if (pilotTooltip != null)
        {
            pilotTooltip.gameObject.SetActive(false);
        }
    }

    public void ShowPiece()
    {
        if (fullVictoryTooltip != null)
        {
            fullVictoryTooltip.gameObject.SetActive(true);
        }

        // The full-victory tooltip shows whenever it exists. The piece tooltip shows only while
        // the player's NORMAL-mode map entries lack this levelId, and only then are the tooltips
        // repositioned.
        if (pieceTooltip != null && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(levelId))
        {
            pieceTooltip.gameObject.SetActive(true);

            UpdateTooltipsPosition();
        }

        HidePilot();
        HideArtifact();
    }

    /// <summary>
    /// Hides both the piece tooltip and the full-victory tooltip, mirroring ShowPiece.
    /// </summary>
    public void HidePiece()
    {
        if (pieceTooltip != null)
        {
            pieceTooltip.gameObject.SetActive(false);
        }

        if (fullVictoryTooltip != null)
        {
            fullVictoryTooltip.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Like ShowPilot, this leaves at most the artifact tooltip visible among the three.
    /// </summary>
    public void ShowArtifact()
    {
        if (artifactTooltip != null)
        {
            artifactTooltip.SetActive(true);

            UpdateTooltipsPosition();
        }


        HidePilot();
        HidePiece();
    }

    public void HideArtifact()
    {
        if (artifactTooltip != null)
        {
            artifactTooltip.SetActive(false);
        }
    }

    public void UpdateTooltipsPosition()
    {
        // visible becomes true if any of the piece, pilot or artifact tooltips is active. For
        // example, with only the artifact showing, the medal receives true. The full-victory
        // tooltip is moved but does not count.
        bool visible = false;

        if (pieceTooltip != null)
        {
            pieceTooltip.GetComponent<PieceTooltip>().updatePosition();
            visible = visible || pieceTooltip.activeSelf;
        }

        if (pilotTooltip != null)
        {
            // The pilot card is placed directly, 100 units above the ruin, matching InitPilot,
            // instead of through its own updatePosition.
            Vector2 pos = Tools.GetScreenPositionFromWorldPosition(transform.position);
            pilotTooltip.GetComponent<RectTransform>().anchoredPosition = pos + Vector2.up * 100;
            visible = visible || pilotTooltip.activeSelf;
        }

        if (artifactTooltip != null)
        {
            artifactTooltip.GetComponent<ArtifactTooltip>().updatePosition();
            visible = visible || artifactTooltip.activeSelf;
        }

        if (medal != null)
        {
            medal.GetComponent<MedalPvE>().updatePosition(visible);
        }

        if (fullVictoryTooltip != null)
        {
            fullVictoryTooltip.GetComponent<FullVictoryTooltip>().updatePosition();
        }     
    }


    public void RefreshPilotCard()
    {
        // Re-evaluates CanGiveCard for this levelId on the existing card. Nothing happens when
        // there is no card.
        if (pilotTooltip != null)
        {
            pilotTooltip.GetComponent<UIPilotCard>().SetAvailable(PlayerManager.Instance.player.CanGiveCard(levelId));
        }
    }

    public bool ConstainsArtifact(Artifact a)
    {
        // Only the single artifact shown in the tooltip is compared; other artifacts in the map
        // are not checked, and without a tooltip the result is false.
        return (artifactTooltip != null && artifactTooltip.GetComponent<ArtifactTooltip>().artifact.Equals(a));
    }

}
