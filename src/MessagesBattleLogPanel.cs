/*
 * Shows the battle log and any reward messages, fetched in two chained requests. Init makes no
 * request when the defense building level is 0. Otherwise GetMessagesLog requests "messages" with
 * log=true, and its success handler rebuilds the log rows in FillData before GetMessages requests
 * the plain "messages" list. PopulatMessages then clones reward entries from the slotReward
 * template. Either failure plays an error sound and opens a two-choice popup: one answer re-runs
 * Init, the other switches the controller to the private tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessagesBattleLogPanel : MonoBehaviour
{
    /// <summary>
    /// Parent of the log rows; FillData clears its children except slotReward.
    /// </summary>
    public Transform                                root;
    /// <summary>
    /// Shown once both requests have succeeded, or at once when the defense building level is 0.
    /// </summary>
    public Transform                                loaded;
    public GameObject                               slotReward;
    public GameObject                               BattleLogSlotPrefab;

    private bool                                    loading = false;
    private Coroutine                               coroutine;

    public ScrollRect                               scrollRect;

    [HideInInspector]
    public List<BattleLogSlot>                      slots;

    public BattleReportPanel                        reportPanel;

    private MessagesController                      controller;
    /// <summary>
    /// Last plain messages response, kept by SuccessGettingMsg.
    /// </summary>
    private SimpleJSON.JSONClass                    messagesJSON;

    #region MonoBehaviour

    private void OnDestroy()
    {
        root = null;
        loaded = null;
        BattleLogSlotPrefab = null;
        coroutine = null;
        scrollRect = null;
        reportPanel = null;
        controller = null;
        CleanUpUtils.CleanUp(ref slots);
    }

    #endregion

    public void Init(MessagesController aController)
    {
        controller = aController;

        int defenseLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.DEFENSE);
        // A defense level of 0 means no request at all: the loaded content is shown straight away
        // and the blocker gets an empty message.
        if (defenseLevel == 0)
        {
            loaded.gameObject.SetActive(true);
            controller.blocker.ShowMsg(string.Empty);
        }
        else
        {
            loaded.gameObject.SetActive(false);
            controller.blocker.gameObject.SetActive(true);
            controller.blocker.Init("tid_loading");
            GetMessagesLog();

            // The report panel is hidden each time a fetch starts.
            this.reportPanel.gameObject.SetActive(false);
        }
    }

    public void GetMessagesLog()
    {
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
        dict.Add("log", "true");

        StartCoroutine(ConnectionManager.Instance.CallService("messages", "GET", dict,
            SuccessGettingMsgLog,
            CouldntGetMsgLog, 
            ConnectionManager.SERVICE.GAME));
    }

    public void SuccessGettingMsgLog(SimpleJSON.JSONClass json)
    {
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString(), 0f);
        FillData(json);
        // The plain message list is requested only after the log rows are rebuilt, so reward slots
        // are added after the log.
        GetMessages();
    }

    public void CouldntGetMsgLog(string msg)
    {
        Debug.Log(msg);
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        controller.blocker.ShowMsg(msg, 0f);
        HandleError("battlelog_error_connecting");
    }

    private void FillData(SimpleJSON.JSONClass objResponse)
    {
        // Removes earlier rows before rebuilding. The slotReward template is skipped so it can
        // still be cloned later. Destroy takes effect at the end of the frame, so old children are
        // still present during this call.
        foreach (Transform child in this.root)
        {
            if (child.gameObject == this.slotReward)
            {
                continue;
            }
            Destroy(child.gameObject);
        }
        this.slots = new List<BattleLogSlot>();
        SimpleJSON.JSONArray daily_reward_info = objResponse["data"].AsArray;

        for (int i = 0; i < daily_reward_info.Count; i++)
        {
            SimpleJSON.JSONClass log = daily_reward_info[i].AsObject;
            int attackers_id = 746344;
            string attackers_allianceId = "asdf555";
            GameObject log_instance = ObjectsInstantiator.LoadObject(this.BattleLogSlotPrefab);
            // Each row gets its 1-based position, the entry's JSON and this panel. For example,
            // the third entry gets 3. The attacker id and alliance values are the same fixed ones
            // for every row.
            log_instance.GetComponent<BattleLogSlot>().Init(i + 1, log, this, attackers_id, attackers_allianceId);
            log_instance.transform.SetParent(this.root);
            log_instance.transform.localScale = Vector3.one;
            log_instance.transform.localPosition = Vector3.zero;
            log_instance.transform.localRotation = Quaternion.identity;
            BattleLogSlot broadcast_log_script = log_instance.GetComponent<BattleLogSlot>();
            slots.Add(broadcast_log_script);
        }
        // A normalized position of 1 scrolls the list to its top.
        scrollRect.verticalNormalizedPosition = 1;
    }

    public void GetMessages()
    {
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
        StartCoroutine(ConnectionManager.Instance.CallService("messages", "GET", dict,
            SuccessGettingMsg,
            CouldntGetMsg, 
            ConnectionManager.SERVICE.GAME));
    }

    public void SuccessGettingMsg(SimpleJSON.JSONClass json)
    {
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString(), 0f);
        messagesJSON = json;
        PopulatMessages(messagesJSON);

        // The loaded content becomes visible only here, after both requests have succeeded.
        loaded.gameObject.SetActive(true);
        controller.blocker.ShowMsg(json.ToString(), 0f);
    }

    private void PopulatMessages(SimpleJSON.JSONClass json)
    {
        SimpleJSON.JSONArray arr = json["data"].AsArray;
        foreach (SimpleJSON.JSONNode obj in arr)
        {
            // Only entries with head "w2p" and body "reward" are kept. For example, head "w2p"
            // with body "item" is skipped here.
            if (obj.AsObject["head"].Value != "w2p" || obj.AsObject["body"].Value != "reward")
            {
                continue;
            }

            GameObject go = this.slotReward;
            go = ObjectsInstantiator.LoadObject(this.slotReward);

            go.transform.SetParent(this.slotReward.transform.parent);
            go.transform.localScale = this.slotReward.transform.localScale;
            go.transform.localRotation = this.slotReward.transform.localRotation;
            go.transform.localPosition = this.slotReward.transform.localPosition;

            go.SetActive(true);

            go.GetComponent<MessageSlot>().Init(obj.AsObject, controller, null);



            // Hashes of claimed rewards are stored in PlayerPrefs under "MessagesClaimed" as a
            // JSON array. A match sets "claimed" to true on this message's JSON, which happens
            // after the slot has already been initialised with it.
            if (PlayerPrefs.HasKey("MessagesClaimed"))
            {
                SimpleJSON.JSONArray claimedMessages = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
                foreach (SimpleJSON.JSONNode id in claimedMessages)
                {
                    if (id.Value == obj.AsObject["hash"].Value)
                    {
                        obj.AsObject["claimed"] = new SimpleJSON.JSONData(true);
                        break;
                    }
                }
            }

            // Unclaimed rewards move to the top and claimed ones to the bottom. Because each
            // unclaimed one is moved to the top in turn, unclaimed A then B in the response end up
            // as B above A.
            if (!obj.AsObject["claimed"].AsBool)
            {
                go.transform.SetAsFirstSibling();
            }
            else
            {
                go.transform.SetAsLastSibling();
            }

        }
    }


    public void CouldntGetMsg(string msg)
    {
        Debug.Log(msg);
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        controller.blocker.ShowMsg(msg, 0f);
        HandleError("battlelog_error_connecting");
    }
    
    /// <summary>
    /// Opens a two-choice popup with fixed localized texts; the player's answer goes to
    /// ErrorHandled.
    /// </summary>
    public void HandleError(string error)
    {
        string title = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_title");
        string msg = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_desc");
        string choice1 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c1");
        string choice2 = LocalizationManager.Instance.GetText("tid_battle_log_error_searching_c2");
        PopupManager.Instance.ShowPopupChoice(title, msg, choice1, choice2, ErrorHandled);
    }

    public void ErrorHandled(bool res)
    {
        // A true answer retries the whole load through Init; a false answer leaves for the private
        // tab.
        if(res)
        {
            Init(controller);
        }
        else
        {
            ClosePressed();
        }
    }

    public void ClosePressed()
    {
        // The private toggle is switched on and the controller is re-initialised; the controller
        // picks the panel from the toggle states once its alliance lookup ends.
        controller.privateToggle.isOn = true;
        controller.Init();
    }

    public void ShowBattleReport(SimpleJSON.JSONClass data)
    {
        Debug.Log(data);
        // The key joins attacker id, defender id and the integer "s" field with underscores. For
        // example, ids 12 and 34 with s 5 give "12_34_5", which must match a key in
        // player.battleResults.
        string battleReportKey = string.Format("{0}_{1}_{2}", data["attacker"].AsObject["id"].Value, data["defender"].AsObject["id"].Value, data["data"].AsObject["s"].AsInt);
        if(PlayerManager.Instance.player.battleResults.ContainsKey(battleReportKey))
        {
            PopupManager.Instance.ShowItemsShow(PlayerManager.Instance.player.battleResults[battleReportKey], RewardType.COUNT, null, null, null, null, null, false);
        } else 
        {
            // When no stored result exists for that key, a localized no-data alert is shown
            // instead.
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_battle_report_no_data_title"), LocalizationManager.Instance.GetText("tid_battle_report_no_data_desc"));
        }
    }
    public void ReportClosePressed()
    {
        reportPanel.gameObject.SetActive(false);
    }

}
