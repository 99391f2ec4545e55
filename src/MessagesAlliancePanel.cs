/*
 * Lists the messages of the player's alliance in a panel. Init destroys the previous clones, hides
 * the template slot and requests the "messages" service with the alliance id. On success,
 * PopulatMessages clones the template once for each entry whose head is "p2a". On failure, an
 * error sound plays. The controller's blocker is shown while the request runs, and both callbacks
 * pass the response or error text to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessagesAlliancePanel : MonoBehaviour
{
    public MessageSlot			slot;
    /// <summary>
    /// Active clones of the slot template made by PopulatMessages; the list is replaced on each
    /// Init.
    /// </summary>
    private List<GameObject>	slots;
    private MessagesController	controller;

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
        // Clones from an earlier Init are destroyed before the list is replaced, so repeated Init
        // calls do not stack duplicate slots.
        DestroySlots();
        slots = new List<GameObject>();
        // The template stays hidden and is only used as the source for clones.
        slot.gameObject.SetActive(false);

        controller = aController;

        GetMessages();
    }

    /// <summary>
    /// Destroys the tracked clones but leaves the list itself, which Init replaces right after.
    /// </summary>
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
        // With no alliance (an id of 0 or below), no request is made and the blocker is not shown,
        // so the panel stays empty.
        if (controller.GetMyAlliance() <= 0)
        {
            return;
        }
        
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary();
        dict.Add("alliance", controller.GetMyAlliance().ToString());

        StartCoroutine(ConnectionManager.Instance.CallService("messages", "GET", dict,
            SuccessGettingMsg,
            CouldntGetMsg, 
            ConnectionManager.SERVICE.GAME));
    }

    public void SuccessGettingMsg(SimpleJSON.JSONClass json)
    {
        Debug.Log(json.ToString());
        controller.blocker.ShowMsg(json.ToString(), 0f);
        PopulatMessages(json);
    }

    private void PopulatMessages(SimpleJSON.JSONClass json)
    {
        SimpleJSON.JSONArray arr = json["data"].AsArray;
        foreach (SimpleJSON.JSONNode obj in arr)
        {
            if (obj.AsObject["head"].Value != "p2a")
            {
                continue;
            }

            GameObject go = slot.gameObject;
            go = ObjectsInstantiator.LoadObject(this.slot.gameObject);

            // Each clone goes under the template's parent with the template's local scale,
            // rotation and position, so it takes the template's place in the layout.
            go.transform.SetParent(this.slot.transform.parent);
            go.transform.localScale = this.slot.transform.localScale;
            go.transform.localRotation = this.slot.transform.localRotation;
            go.transform.localPosition = this.slot.transform.localPosition;

            go.SetActive(true);

            go.GetComponent<MessageSlot>().Init(obj.AsObject, controller, null);
            slots.Add(go);
        }
    }

    public void CouldntGetMsg(string msg)
    {
        Debug.Log(msg);
        SoundManager.instance.PlayClick(ButtonClicks.ERROR);
        controller.blocker.ShowMsg(msg, 0f);
    }
}
