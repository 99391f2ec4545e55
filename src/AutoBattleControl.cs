/*
 * Runs the auto-battle flow for a PvE ruin. The select-team popup passes its UI references to
 * ManageSelectTeamButtons. Update then shows the recharging point count, the countdown to the next
 * point and the refill button. AttackPressed spends a point, rolls artifacts, titan parts and
 * pilot cards through GetArtifacts, GetPieces and GetPilots, and hands the result to
 * AutoBattleEndScreen, which reveals it. RefillPressed buys a full set of points for credits. A
 * static instance gives other code access to the live controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the refill button's Button reference and clears it when the object is destroyed.
/// </summary>
public class AutBattlePointsRefillButton : MonoBehaviour
{
    public Button btn;

    private void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref btn);
    }
}

/// <summary>
/// Rewards of one auto-battle. AttackPressed fills t from the ruin's titanium and u from its
/// uranium, both scaled by the resource multiplier. The lists start empty, so the end screen can
/// read their counts even when no reward was rolled.
/// </summary>
public class PVE_AutoBattleResultData
{

    public int t;
    public int u;
    public List<PlayerTitanPart> titanParts;
    public List<Artifact> artifacts;
    public List<Titan> titans;
    public List<string> pilotCards;
    public int xp;

    public PVE_AutoBattleResultData()
    {
        titanParts = new List<PlayerTitanPart>();
        artifacts = new List<Artifact>();
        titans = new List<Titan>();
        pilotCards = new List<string>();
    }
}

/// <summary>
/// Its UI references stay null until ManageSelectTeamButtons is called, and Update does nothing
/// until then.
/// </summary>
public class AutoBattleControl : MonoBehaviour
{
    
    public AutoBattleEndScreen endScreen;

    List<Titan> _titans;
    RuinInfo _ruin;
    Text _credits;
    Text _time;
    AutoBattlePointsButton _autoBatlleButton;
    Text _autoBattlePoints;
    AutBattlePointsRefillButton _refillButton;

    AutoBattleData autoBattleData;

    /// <summary>
    /// Set in Awake. OnDestroy clears it only if it still points at this object, so a newer
    /// controller's registration is kept.
    /// </summary>
    public static AutoBattleControl instance = null;
    #region INIT

    private void OnDestroy()
    {
        endScreen = null;

        _ruin = null;
        _credits = null;
        _time = null;
        _autoBatlleButton = null;
        _autoBattlePoints = null;
        _refillButton = null;
        autoBattleData = null;

        CleanUpUtils.CleanUp(ref _titans);
        if (instance == this)
        {
            instance = null;
        }
    }
    
    void Awake()
    {

        instance = this;
        autoBattleData = GameDataManager.Instance.autoBattleData;
    }

    /// <summary>
    /// Stores the popup's UI references and the chosen titans and ruin for Update, AttackPressed
    /// and RefillPressed to use, then shows the refill cost.
    /// </summary>
    public void ManageSelectTeamButtons(AutoBattlePointsButton autoBatlleButton, Text autoBattlePoints, AutBattlePointsRefillButton refillButton, Text credits, Text time, List<Titan> titans, RuinInfo ruin)
    {
        _ruin = ruin;
        _titans = titans;
        _credits = credits;
        _time = time;
        _autoBatlleButton = autoBatlleButton;
        _autoBattlePoints = autoBattlePoints;
        _refillButton = refillButton;

        this._credits.text = GameDataManager.Instance.autoBattleData.refillCost.ToString();
    }

    #endregion

    #region ACTIONS-BUTTONS

    void Update()
    {
        // _credits doubles as the signal that ManageSelectTeamButtons has run.
        if (_credits == null) return;

        int now = Utils.GetTimestamp();
        int ts = PlayerManager.Instance.player.autoBattleTs;

        int points;
        // A zero timestamp means the points are full. In that branch the countdown label is left
        // as it was.
        if (ts == 0)
        {
            _autoBattlePoints.text = autoBattleData.maxPoints.ToString();
            points = autoBattleData.maxPoints;
        }
        else
        {
            // Points grow by one per timeToNextPoint seconds since the stored timestamp and are
            // capped at maxPoints. For example, with ts = 1000, now = 1250 and a 100 s interval,
            // points = floor(250/100) = 2.
            points = Mathf.FloorToInt((float)(now - ts) / (float)autoBattleData.timeToNextPoint);
            points = Mathf.Min(points, autoBattleData.maxPoints);
            _autoBattlePoints.text = points.ToString();

            if (points == autoBattleData.maxPoints)
            {
                _time.gameObject.SetActive(false);
            }
            else
            {
                _time.gameObject.SetActive(true);
                // The next point arrives at ts + (points+1) * interval. Continuing the example,
                // that is 1000 + 3*100 = 1300, so the label shows 50 seconds.
                int target = ts + (points + 1) * autoBattleData.timeToNextPoint;
                _time.text = Utils.SecondsToDHMS(target - now);

            }

        }

        // Refilling is offered only when no point is left.
        _refillButton.gameObject.SetActive(points == 0);
    }

    /// <summary>
    /// Rolls at most one artifact for each turret on this level that counts for artifacts, and
    /// stops early once autoBattleMaxArtifacts is reached. For example, 5 turrets and a cap of 3
    /// give at most 3. numTurrets reports the turret count, not the number of artifacts given.
    /// </summary>
    public List<Artifact> GetArtifacts(RuinInfo ruin, out int numTurrets)
    {

        int maxArtifactsOnAutoBattle = GameDataManager.Instance.autoBattleData.autoBattleMaxArtifacts;
        List<Artifact> artifacts = new List<Artifact>();
        int localNumTurrets = SaveLoadManager.GetTurretsNumberThisLevelThatCountsForArtifacts(ruin.levelId.ToString());
        numTurrets = localNumTurrets;
        for (int i = 0; i < localNumTurrets; i++)
        {
            //check which artifacts we can give

            ObmelorDictionary<ArtifactRarity, List<Artifact>> artifactsCanGive = new ObmelorDictionary<ArtifactRarity, List<Artifact>>();
            artifactsCanGive[ArtifactRarity.POOR] = new List<Artifact>();
            artifactsCanGive[ArtifactRarity.COMMON] = new List<Artifact>();
            artifactsCanGive[ArtifactRarity.UNCOMMON] = new List<Artifact>();
            artifactsCanGive[ArtifactRarity.RARE] = new List<Artifact>();
            artifactsCanGive[ArtifactRarity.EPIC] = new List<Artifact>();
            artifactsCanGive[ArtifactRarity.LEGENDARY] = new List<Artifact>();

            // The rarity buckets are rebuilt from the ruin on every pass, so each roll sees the
            // ruin's full artifact set again.
            ObmelorDictionary<ArtifactRarity, List<Artifact>> arti = ruin.GetArtifacts();//artifacts to select from in current level

            //put artifacts to select in a better structure
            foreach (KeyValuePair<ArtifactRarity, List<Artifact>> par in arti)
            {
                foreach (Artifact a in par.Value)
                {
                    artifactsCanGive[par.Key].Add(a);
                }
            }

            // The rarity is drawn by weight from the level's artifactChances. A null key gives
            // this turret no artifact.
            string rarityKey = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][ruin.levelId].artifactChances);
            
            if (rarityKey != null)
            {

                // The rolled key is upper-cased to match the ArtifactRarity enum names before it
                // is parsed.
                ArtifactRarity rarity = (ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), rarityKey.ToString().ToUpper());
                // The first artifact of the rolled rarity is the one given.
                Artifact artifact = artifactsCanGive[rarity][0];
               
                artifacts.Add(artifact);
                if (artifacts.Count >= maxArtifactsOnAutoBattle) return artifacts;
                               
            }
        }
       
        return artifacts;
    }

    /// <summary>
    /// Creates the level's configured number of random titan parts and adds each to the player
    /// right away. No parts are given while the tutorial is active.
    /// </summary>
    public List<PlayerTitanPart> GetPieces(RuinInfo ruin)
    {
        List<PlayerTitanPart> pieces = new List<PlayerTitanPart> ();

        if (!TutorialManager.instance.active)
        {
            for (int i = 0; i < GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][ruin.levelId].pieces; i++)
            {

                // Parts are generated one level below the level's forgeLevel setting.
                PlayerTitanPart p = RandomPartCreator.GetRandomTitanPart(GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][_ruin.levelId].forgeLevel - 1, false, true);
                bool isNewPart = false;
                PlayerManager.Instance.player.AddTitanPart(p,ref isNewPart);
                pieces.Add(p);
            }
        }
        return pieces;
    }

    /// <summary>
    /// Rolls each of the level's pilot cards on its own, so one battle can award several cards, or
    /// none. Nothing is rolled if the player can no longer receive a card for this level.
    /// </summary>
    public List<string> GetPilots(RuinInfo _ruin)
    {
        List<string> pilots = new List<string>();
        
        if (PlayerManager.Instance.player.CanGiveCard(_ruin.levelId))
        {
            foreach (KeyValuePair<string, float> kvp in GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][_ruin.levelId].pilotsCardsChances)
            {

                Debug.Log(ObmelorRandomManager.Instance.seed);
                uint r = ObmelorRandomManager.Instance.GetRandom(0, 10000);
                Debug.Log(r + " | " + (kvp.Value * 10000));
                // The chance is scaled to the same 0–10000 range as the roll. For example, a
                // chance of 0.25 becomes 2500, and any roll at or below 2500 wins.
                if (r <= Mathf.RoundToInt(kvp.Value * 10000))
                {
                    PlayerManager.Instance.player.AddCards(kvp.Key);
                    pilots.Add(kvp.Key);
                    // Winning cards are added to the player here and the ruin is marked as
                    // rewarded, before the end screen shows them.
                    PlayerManager.Instance.player.AddRuinRewarded(_ruin.levelId);
                }
            }
        }

        return pilots;
        
    }

    public void AttackPressed()
    {
        SingleMapController.instance.selectTeamPopup.SetActive(false);
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        // The point is spent and saved before any reward is rolled.
        PlayerManager.Instance.player.AutoBattleUsed();
        PlayerManager.Instance.player.SaveData();
        
        int numArtifacts;//dummy
        PVE_AutoBattleResultData data = new PVE_AutoBattleResultData();

        // For example, 1000 titanium with a multiplier of 1.5 rounds to 1500. The end screen
        // credits t and u, not this method.
        data.t = Mathf.RoundToInt(_ruin.titanium * GameDataManager.Instance.CompletedColoniesResourcesMultiplier);
        data.u = Mathf.RoundToInt(_ruin.uranium * GameDataManager.Instance.CompletedColoniesResourcesMultiplier);
        data.titans = _titans;
        data.artifacts = GetArtifacts(_ruin, out numArtifacts);
        // Parts and pilot cards are already added to the player inside these calls. Artifacts are
        // added by the end screen as it reveals them.
        data.titanParts = GetPieces(_ruin);
        data.pilotCards = GetPilots(_ruin);
        data.xp =  GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][_ruin.levelId].autobattleXP;
        
        // Called again with the stored references to refresh the refill cost label.
        ManageSelectTeamButtons(_autoBatlleButton, _autoBattlePoints, _refillButton, _credits, _time, _titans, _ruin);

        RemoveDefenders();

        // The screen is activated before Init because Init starts a coroutine, and Unity cannot
        // start a coroutine on an inactive object.
        endScreen.gameObject.SetActive(true);
        endScreen.Init(data);
        _ruin.RefreshPilotCard();
        PlayerManager.Instance.player.goals.AutoBattleUsed();
        GoalsManager.instance.RefreshGoals();
    }

    /// <summary>
    /// Titans sent on an auto-battle stop being defenders. A titan's key is found by reference in
    /// completedTitans and removed from titansDefenders.
    /// </summary>
    private void RemoveDefenders()
    {
        foreach (Titan t in this._titans)
        {
            string key = string.Empty;
            foreach (KeyValuePair<string, Titan> titan in PlayerManager.Instance.player.completedTitans)
            {
                if (titan.Value == t)
                {
                    key = titan.Key;
                    break;
                }
            }
            if (t.defender)
            {
                PlayerManager.Instance.player.titansDefenders.Remove(key);
                t.defender = false;
            }

        }
    }
    
    /// <summary>
    /// Used when the attack button is unavailable: plays the error click and explains auto-battle
    /// in an alert.
    /// </summary>
    public void AttackDisabledPressed()
    {
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_autobattle_info_title"), LocalizationManager.Instance.GetText("tid_autobattle_info_desc"));
    }
    
    /// <summary>
    /// Buys a full refill of points. If the player is short of credits, shows the no-credits popup
    /// with the amount reported by ResourcesAvailable and leaves everything else as it was.
    /// </summary>
    public void RefillPressed()
    {
        int playerT, tr, remainingCredits;
        if (!PlayerManager.Instance.player.ResourcesAvailable(0, 0, GameDataManager.Instance.autoBattleData.refillCost, out playerT, out tr, out remainingCredits))
        {
             
            PopupManager.Instance.ShowPopupNoCredits(remainingCredits);
            SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            return;
        }
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        // Credits are deducted, points refilled, the top bar updated and data saved before the
        // server command is sent. Then the popup labels are refreshed.
        PlayerManager.Instance.player.RemoveResources(0, 0, GameDataManager.Instance.autoBattleData.refillCost, "points_autobattle", "autobattle");
        PlayerManager.Instance.player.RefillAutoBattle();
        MegaManager.Instance.topBar.UpdateTopBar();
        PlayerManager.Instance.player.SaveData();
        CommandManager.Instance.SendPVEAutoBattleBuyCommand();
        
        ManageSelectTeamButtons(_autoBatlleButton, _autoBattlePoints, _refillButton, _credits, _time, _titans, _ruin);
    }
    #endregion
}
