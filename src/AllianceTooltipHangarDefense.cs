/*
 * Shows a small tooltip beside a member slot with hangar and defence actions for that member. The
 * hangar action shows the blocker and fetches the member's data through MegaManagerAlliance. On
 * success it hides the alliance panel and the blocker. The defence action picks a map name, shows
 * the loading panel and leaves the fetch to that panel's callback; on success it writes battle
 * settings into GlobalVariables.PvP and loads the BattleEditor scene. Each frame the tooltip
 * follows its slot, and a single ended touch closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AllianceTooltipHangarDefense : MonoBehaviour
{
    public MyAlliancePanel      myAlliance;
    public BlockerMessager      blocker;

    public RectTransform        myTransform;
    public Button               btnHangar;
    public Button               btnDefense;

    AlliancePlayer              player;
    Transform                   slot;
    /// <summary>
    /// When true, the next Update skips the close-on-tap check once and then resets the flag to
    /// false.
    /// </summary>
    private bool                ommitNextTap;
    System.Action<bool>         callBlackOut;

    /// <summary>
    /// Set by DefensePressed and read later by GoToBattleOhYeahh, so the press must come before the
    /// success callback.
    /// </summary>
    private string  mapName;
    private int     level;
    private string  ranking = "0";

    private void OnDestroy()
    {
        callBlackOut    = null;
        myAlliance      = null;
        blocker         = null;
        myTransform     = null;
        player          = null;
        slot            = null;

        CleanUpUtils.CleanUp(ref btnDefense);
        CleanUpUtils.CleanUp(ref btnHangar);
    }

    #region Presses

        public void HangarPressed()
        {
            blocker.gameObject.SetActive(true);
            blocker.Init("tid_loading");
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

            ContinueGettingHanagr();
        }

        public void DefensePressed()
        {
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

            // A member with a saved map uses "id/mapHash". Otherwise one of three default maps is
            // chosen by id modulo 3: id "7" gives 7 % 3 = 1 and PVP_DEFAULT_MAP_1. int.Parse
            // throws on an id that is not a whole number.
            if(!string.IsNullOrEmpty(player.mapHash))
            {
                mapName             = player.id + "/" + player.mapHash;
            }
            else
            {
                int i               = int.Parse(player.id) % 3;
                switch(i)
                {
                    case(0):
                        mapName     = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_0).Value;
                        break;
                    case(1):
                        mapName     = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_1).Value;
                        break;
                    case(2):
                        mapName     = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_2).Value;
                        break;
                }
            }
            ranking             = "0";
            // The fetch is not started here; ContinueGettingMap is handed to the loading panel as
            // its callback.
            UILoadingPanelControl.instance.showHide(true);
            UILoadingPanelControl.instance.callback = ContinueGettingMap;
        }

        private void ContinueGettingMap()
        {
            MegaManagerAlliance.Instance.StartGetPlayerInfo(player.id, player.dataHash, CallWhenSuccess, CallWhenFail);
        }

        private void ContinueGettingHanagr()
        {
            MegaManagerAlliance.Instance.StartGetPlayerInfo(player.id, player.dataHash, CallWhenSuccessHangar, CallWhenFail);
        }

    #endregion

    #region CallBacks

        public void CallWhenSuccessHangar(string datas)
        {
            SimpleJSON.JSONClass m_JSONObject = SimpleJSON.JSON.Parse(datas).AsObject;
            EnemyPlayer enemyPlayer         = new EnemyPlayer(m_JSONObject);
            enemyPlayer.UID                 = player.dataHash;

            myAlliance.gameObject.SetActive(false);
            blocker.gameObject.SetActive(false);
        }

        public void CallWhenSuccess(string datas)
        {
            SimpleJSON.JSONClass m_JSONObject = SimpleJSON.JSON.Parse(datas).AsObject;
            EnemyPlayer enemyPlayer         = new EnemyPlayer(m_JSONObject);
            enemyPlayer.UID              = player.dataHash;

            // int.Parse throws if buildings.defense.level is missing or not numeric, so such a
            // reply never reaches the battle load.
            level                           = int.Parse(m_JSONObject["buildings"].AsObject["defense"].AsObject["level"].Value);

            GoToBattleOhYeahh(level, enemyPlayer);
        }

        /// <summary>
        /// Both fetches share this handler, so it hides both the loading panel and the blocker,
        /// whichever one was shown.
        /// </summary>
        public void CallWhenFail(string data)
        {
            Debug.Log("Fail: " + data);
            UILoadingPanelControl.instance.showHide(false);
            blocker.gameObject.SetActive(false);
        }

    #endregion

    #region GoToLevel

        private void GoToBattleOhYeahh(int level, EnemyPlayer enemyPlayer)
        {
            // These statics carry the target into the next scene, so they are all written before
            // the level load starts.
            GlobalVariables.PvP.MAP_NAME            = mapName;
            GlobalVariables.PvP.IS_ALLIANCE_WARS    = false;
            GlobalVariables.PvP.LEVEL               = level;
            GlobalVariables.PvP.ENEMY_PLAYER        = enemyPlayer;
            GlobalVariables.PvP.PVP_MODE            = PvPMode.CHECK_DEFENSES_ALLIANCE;
            GlobalVariables.PvP.RANKING             = ranking;
            UILoadingPanelControl.SHOW_ON_LOAD      = true;
            UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;

            goToMap();
        }

        void goToMap()
        {
			SoundManager.instance.CallBeforeLoadLevel();
            ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
        }

    #endregion

    /// <summary>
    /// Waits until the end of the frame, so the tooltip is deactivated only after the closing tap
    /// has been handled.
    /// </summary>
    private IEnumerator WaitToFrameEnd()
    {
        yield return new WaitForEndOfFrame();

        callBlackOut(false);
        this.gameObject.SetActive(false);
    }

    private void UpdatePosition()
    {
        if (myTransform == null)
        {
            return;
        }

        // Puts the tooltip at the slot's screen position, then moves it down 50 and left by 10
        // times Constants.ScreenWidth / Screen.width; a ratio of 2 gives 20 units.
        myTransform.anchoredPosition3D  = Tools.GetScreenPositionFromWorldPosition(slot.position)
                                        + Vector3.left * (Constants.ScreenWidth / Screen.width) * 10
                                        + Vector3.down * 50;
    }

    private void Update()
    {
        UpdatePosition();

        if (!ommitNextTap)
        {
            // Only a single finger counts; when it lifts, the close starts and the early return
            // skips the reset, since the flag is already false here.
            if(Input.touchCount == 1)
            {
                if(Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    StartCoroutine(WaitToFrameEnd());
                    return;
                }
            }
        }
        ommitNextTap    = false;
    }
}
