using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using SimpleJSON;

/// <summary>
/// Handler for dispatching WebSocket message to internal subscribers.
/// </summary>
public class BaseServerNotificationsHandler : IRemoteDataSubscriber
{
    #region ISubscriber required properties

    private List<IServerNotificationHandler> _subscribers;

    #endregion

    #region Fields of the message

    private const string ChannelField = "channel";
    private const string TypeField = "type";
    private const string DataField = "data";

    #endregion

    /// <summary>
    /// Constructor.
    /// The handler subscribes projects with a list of IServerNotificationSubscriber.
    /// This means that the message received will be redirected towards all his subscribers.
    /// </summary>
    public BaseServerNotificationsHandler()
    {
        this._subscribers = new List<IServerNotificationHandler>();
        _subscribers.Add(new BattleSeverNotification());
        _subscribers.Add(new ConfigServerNotification());
        _subscribers.Add(new MailboxServerNotification());
        _subscribers.Add(new InitServerNotification());
        _subscribers.Add(new ChatMessageNotification());
		_subscribers.Add(new OffersNotification());
    }

    /// <summary>
    /// Releases the subscribers.
    /// </summary>
    public void CleanUp()
    {
        if(this._subscribers!=null)
        {
            this._subscribers.Clear();
            this._subscribers = null;
        }

    }

    /// <summary>
    /// WebSocket opened callback.
    /// </summary>
    /// <param name="ws"> WebSocket object.</param>
    public bool OnOpen(WebSocket ws)
	{
		int subscribersCount = this._subscribers.Count;
		
		if (subscribersCount > 0)
		{
			for (int i = 0; i < subscribersCount; i++)
			{
				this._subscribers[i].OnOpen(ws);
			}
		}
		
		return false;
	}

    /// <summary>
    /// WebSocket closure callback.
    /// </summary>
    /// <param name="ws"> WebSocket object.</param>
    /// <param name="code"> WS code.</param>
    /// <param name="message"> Associated message.</param>
    public bool OnClosed(WebSocket ws, ushort code, string message)
    {
        return false;
    }

    /// <summary>
    /// Message reception callback.
    /// </summary>
    /// <param name="ws"> WebSocket object.</param>
    /// <param name="message"> Message as plain data.</param>
    public bool OnMessage(WebSocket ws, string message)
    {
        int subscribersCount = this._subscribers.Count;

        if (subscribersCount > 0)
        {
            string channel = string.Empty;
            string type = string.Empty;
            string data = string.Empty;
            JSONClass response = JSON.Parse(message).AsObject;

            GetData(response, ChannelField, ref channel);
            GetData(response, TypeField, ref type);
            GetData(response, DataField, ref data);

            for (int i = 0; i < subscribersCount; i++)
            {
                if (this._subscribers[i].OnMessage(response, channel, type, data))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Message unable to process callback.
    /// </summary>
    /// <param name="ws"> WebSocket object.</param>
    /// <param name="message"> Message as plain data.</param>
    public bool OnMessageNotHandled(WebSocket ws,string message)
    {
        return false;
    }

    /// <summary>
    /// WebSocket error callback.
    /// </summary>
    /// <param name="ws"> WebSocket object.</param>
    /// <param name="ex"> Exception object.</param>
    public bool OnError(WebSocket ws, Exception ex)
    {
        return false;
    }

    /// <summary>
    /// Move the data of a JSON message to a string if the given key exists.
    /// <param name="obj"> Object representation of the incoming message.</param>
    /// <param name="key"> Key of the data we want to extract.</param>
    /// <param name="tofill"> String to fill with the data from the message.</param>
    /// </summary>
    private static void GetData(JSONClass obj, string key, ref string toFill)
    {
        if (obj.ContainsKey(key))
        {
            toFill = obj[key].Value;
        }
    }
}
