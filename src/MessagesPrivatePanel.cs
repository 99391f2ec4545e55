/*
 * Lists private messages, plus alliance messages when the player has an alliance, sorted into one
 * list. GetMessages requests "messages", and on success the response is kept in messagesJSON. With
 * an alliance, GetMessagesAlliance then requests the alliance list, whose "p2a" entries are added
 * before the kept response is populated. Without an alliance, or when the alliance request fails,
 * only the kept response is populated. The getingMessgaes flag is true from GetMessages until that
 * chain ends, and Init does nothing while it is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessagesPrivatePanel : MonoBehaviour
{
    public MessageSlot		    slot;
    private List<GameObject>	slots;
    private MessagesController	controller;
    private bool				getingMessgaes;

    private SimpleJSON.JSONClass messagesJSON;
    #region MonoBehaviour

    private void OnDestroy()
    {
        slot = null;
        controller = null;
        CleanUpUtils.CleanUp(ref slots);
    }

    #endregion

    public void Init(MessagesController aController)
    {
        // Ignored while a fetch chain is running, so slots are not destroyed or replaced while
        // callbacks are still adding to them.
        if (getingMessgaes)
        {
            return;
        }

        DestroySlots();
        slots = new List<GameObject>();
        slot.gameObject.SetActive(false);

        controller = aController;

        GetMessages();
    }

    private void DestroySlots()
    {
        if (slots == null)
        {
            return;
        }
        foreach (GameObject obj in slots)
        {
            Destroy(obj);
        }
    }
        
    
    public void GetMessages()
    {
        getingMessgaes = true;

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
        // The flag stays true only if the alliance request follows; with no alliance, the chain
        // ends here.
        getingMessgaes = controller.GetMyAlliance() > 0;
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString(), 0f);
        messagesJSON = json;
        if(controller.GetMyAlliance() > 0)
        {
            GetMessagesAlliance();
        }
        else
        {
            PopulatMessages(messagesJSON);
        }
    }
    
    private void PopulatMessages(SimpleJSON.JSONClass json)
    {
        SimpleJSON.JSONArray arr = json["data"].AsArray;
        // When the alliance building level is 0, entries with body "invite" or "item" are skipped
        // below.
        bool allianceCenterClosed = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE) == 0;
        foreach (SimpleJSON.JSONNode obj in arr)
        {
            SimpleJSON.JSONClass objC = obj.AsObject;
            string head = objC["head"].Value;
            string body = objC["body"].Value;

            // Keeps head "p2p", and head "w2p" unless the body is "reward". For example, "w2p"
            // with "reward" and any "p2a" entry are skipped; "p2a" entries come from
            // PopulatMessagesAlliance instead.
            if ((head != "p2p") && (head != "w2p" || body == "reward"))
            {
                continue;
            }

            if(allianceCenterClosed && (body == "invite" || body == "item"))
            {
                continue;
            }

            GameObject go = this.slot.gameObject;
            go = ObjectsInstantiator.LoadObject(this.slot.gameObject);

            go.transform.SetParent(this.slot.transform.parent);
            go.transform.localScale = this.slot.transform.localScale;
            go.transform.localRotation = this.slot.transform.localRotation;
            go.transform.localPosition = this.slot.transform.localPosition;

            go.SetActive(true);

            go.GetComponent<MessageSlot>().Init(objC, controller, null);
            slots.Add(go);
        }

        SortMessages();
    }

    /// <summary>
    /// Orders by the integer "ts" field, larger first. For example, ts 200 comes before ts 100, and
    /// equal values compare as 0.
    /// </summary>
    private int SortMessagesMethod(GameObject o1, GameObject o2)
    {
        SimpleJSON.JSONClass json1 = o1.GetComponent<MessageSlot>().data;
        SimpleJSON.JSONClass json2 = o2.GetComponent<MessageSlot>().data;
        if (json1["ts"].AsInt > json2["ts"].AsInt)
        {
            return -1;
        }

        if (json1["ts"].AsInt < json2["ts"].AsInt)
        {
            return 1;
        }
        return 0;
    }

    private void SortMessages()
    {
        // The sorted list order is copied to the sibling order so the layout follows the sort.
        slots.Sort(SortMessagesMethod);
        foreach (GameObject obj in slots)
        {
            obj.transform.SetSiblingIndex(slots.IndexOf(obj));    
        }

        // Item messages are then pulled out by walking backwards. Unclaimed ones move to the top
        // and keep their sorted order, while claimed ones move to the bottom in reverse. For
        // example, claimed items sorted as 300 then 100 end as 100 then 300.
        for (int i = slots.Count - 1; i >= 0; i--)
        {
            SimpleJSON.JSONClass data = slots[i].GetComponent<MessageSlot>().data;
            if (data["body"].Value == "item")
            {
                if (data["claimed"].AsBool)
                {
                    slots[i].transform.SetAsLastSibling();
                }
                else 
                {
                    slots[i].transform.SetAsFirstSibling();
                }
            }
        }
    }

    public void CouldntGetMsg(string msg)
    {
        // Clears the flag so a later Init can start a new fetch.
        getingMessgaes = false;
        Debug.Log(msg);
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        controller.blocker.ShowMsg(msg, 0f);
    }

    public void GetMessagesAlliance()
    {
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
        dict.Add("alliance", controller.GetMyAlliance().ToString());

        StartCoroutine(ConnectionManager.Instance.CallService("messages", "GET", dict,
            SuccessGettingMsgAlliance,
            CouldntGetMsgAlliance, 
            ConnectionManager.SERVICE.GAME));
    }

    public void SuccessGettingMsgAlliance(SimpleJSON.JSONClass json)
    {
        // The chain ends here. Alliance entries are created first, then the kept private response
        // is appended and the whole list is sorted again.
        getingMessgaes = false;
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString(), 0f);

        PopulatMessagesAlliance(json);
        PopulatMessages(messagesJSON);
    }

    private void PopulatMessagesAlliance(SimpleJSON.JSONClass json)
    {
        SimpleJSON.JSONArray arr = json["data"].AsArray;
        foreach (SimpleJSON.JSONNode obj in arr)
        {
            if (obj.AsObject["head"].Value != "p2a")
            {
                continue;
            }

            GameObject go = this.slot.gameObject;
            go = ObjectsInstantiator.LoadObject(this.slot.gameObject);

            go.transform.SetParent(this.slot.transform.parent);
            go.transform.localScale = this.slot.transform.localScale;
            go.transform.localRotation = this.slot.transform.localRotation;
            go.transform.localPosition = this.slot.transform.localPosition;

            go.SetActive(true);

            go.GetComponent<MessageSlot>().Init(obj.AsObject, controller, null);
            slots.Add(go);
        }
        SortMessages();
    }

    public void CouldntGetMsgAlliance(string msg)
    {
        getingMessgaes = false;
        Debug.Log(msg);
        controller.blocker.ShowMsg(msg, 0f);
        // On failure, the private messages are still shown from the kept response.
        PopulatMessages(messagesJSON);
    }
}
