using System;

using BestHTTP.WebSocket;

using SimpleJSON;

/// <summary>
/// Base class for ws notification from the server.
/// This class checks the given message channel and type and call the OnMessageInternal in case it satisfy the filter.
/// </summary>
public class BaseServerNotification : IServerNotificationHandler
{
	#region Variables

	private const int ToVerify = 8;

	private const string PopUpTitle = "Notification from server...";
    private const string PopUpDescriptionFormat = "Channel: {0} Type: {1} Data: {2}";

    #endregion

    #region Protected variables

    protected bool showPopup;

    protected string channel = string.Empty;
    protected string type = string.Empty;
    protected string data = string.Empty;

    #endregion

    #region Public Methods

    public bool OnMessage(JSONClass obj, string channel, string type, string data)
	{
        this.channel = channel;
        this.type = type;
        this.data = data;

        bool result = OnMessageInternal(obj, channel, type, data);
		
		if (result && showPopup)
		{
            string description = string.Format(PopUpDescriptionFormat, channel, type, data);
            PopupManager.Instance.ShowAlertPopup(PopUpTitle, description);
		}

		return result;
	}

    #endregion

    #region Protected Methods

    protected virtual bool OnMessageInternal(JSONClass obj, string channel, string type, string data)
    {
        return false;
    }

    #endregion

    public virtual void OnOpen(WebSocket ws)
    {
    }
}
