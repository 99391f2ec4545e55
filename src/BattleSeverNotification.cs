/*
 * Passes battle log messages from the WebSocket to PVPCommunicationManager. Returning true makes
 * the notifications handler stop offering the message to later subscribers.
 */
using SimpleJSON;


public class BattleSeverNotification : BaseServerNotification
{
    private const string BattleChannel = "battle";
    private const string LogType = "log";

    protected override bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
    {
        if(channel == BattleChannel && type == LogType)
        {
            UnityEngine.Debug.Log("<color=orange>" + obj.ToString() + "</color>");
			
			PVPCommunicationManager.Instance.OnAttackMessage(obj["data"].AsObject);
			return true;
        }
    
        return false;
    }
}
