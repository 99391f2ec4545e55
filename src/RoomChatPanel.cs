/*
 * Shows one channel's chat history as a list of line objects built from ChatManager's stored
 * messages. It also sends typed text to that channel and refreshes the displayed message times
 * about once a minute. Init rebuilds the whole list, and AddMessage adds a single message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ConnectionManagerEnums;
using InventoryManagerEnums;
using PlayerManagerEnums;
using SimpleJSON;
using ObmelorMemory;

public class RoomChatPanel : MonoBehaviour 
{
    public string roomName;
    public GameObject rootLines;
    public GameObject ChatLinePrefab;
    public InputField input;
    public ScrollRect scrollRect;
    public Button btnSend;
    private int lastUpdate;
    public List<ChatLine> lines = new List<ChatLine>();
    
    void OnDestroy()
    {
        rootLines = null;
        ChatLinePrefab = null;
        input = null;
        scrollRect = null;
        CleanUpUtils.CleanUp(ref btnSend);
        CleanUpUtils.CleanUp(ref lines);
    }

    public void Init(string channel)
    {
        roomName = channel;
        // Existing line objects are destroyed first; if the channel has no stored messages, the
        // method returns and the view stays empty.
        foreach(Transform t in rootLines.transform)
        {
            Object.Destroy(t.gameObject);
        }
        if (!ChatManager.Instance.messages.ContainsKey(roomName))
            return;

        lines.Clear();
        foreach (ChatMessage msg in ChatManager.Instance.messages[roomName])
        {
          
            AddMessage(msg);
        }
        // Scrolls to the top after 0.1 s, where AddMessage has placed the newest line.
        MegaManager.Instance.DelayedCall(SetTo1, 0.1f);
    }

    public void AddMessage(ChatMessage msg)
    {
        GameObject go = ObjectsInstantiator.LoadObject(ChatLinePrefab);
        go.transform.SetParent(rootLines.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.GetComponent<ChatLine>().Init(msg);
        // Placing each new line first puts the latest message at the top of the hierarchy, while
        // lines keeps arrival order.
        go.transform.SetAsFirstSibling();
        lines.Add(go.GetComponent<ChatLine>());
    }

    public void SetTo1()
    {
        scrollRect.verticalNormalizedPosition = 1;
    }

    public void EndEdit()
    {
        // Sends only when a submit or Enter key went down this frame, so the field merely losing
        // focus sends nothing.
        if(Input.GetButtonDown("Submit") || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            SendPressed();
    }
    
    public void SendPressed()
    {
        string text = input.text;
        if (string.IsNullOrEmpty(text))
            return;
        // When Tools.TestForCat returns true, the text is neither sent nor cleared.
        if (Tools.TestForCat(text))
        {
            return;
        }
        ChatManager.Instance.SendChat(roomName,text);
        input.text = string.Empty;
    }

    private void Update()
    {
        // lastUpdate starts at 0, so the first frame refreshes every time; after that, a refresh
        // happens whenever more than 60 timestamp units have passed.
        if (Utils.GetTimestamp() - lastUpdate > 60)
        {
            lastUpdate = Utils.GetTimestamp();
            foreach(ChatLine l in lines)
            {
                // Skips entries whose line objects have been destroyed.
                if (l == null)
                    continue;
                l.RefreshTime();
            }
        }
    }
}
