/*
 * Binds the player's save to a Kongregate or Google Play Games account over the commands
 * websocket. KongLogged or OtherLogged stores the account type and sends a "check" with the
 * account id, and the reply reaches BackendKongResponse. An unbound account is bound at once
 * through SendSet. An account bound to another player asks the player first, and the answer goes
 * to Switch.
 */
using SimpleJSON;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AccountsManager
{
    private static AccountsManager _instance;
    public string userId;
    public long kongId;
    public string otherId;
    /// <summary>
    /// Set by KongLogged or OtherLogged before SendSet reads it; it names the data key and decides
    /// whether kongId or GetLocalID() is sent.
    /// </summary>
    private string accountType = string.Empty;

    private AccountsManager()
    {
    }

    public static AccountsManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AccountsManager();

            return _instance;
        }
    }

    #region kongregate

    public void KongLogged()
    {
        var api = KongregateAPI.GetAPI();
        kongId = api.Services.GetUserId();

        var j = new JSONClass();
        j["channel"] = "settings";
        j["type"] = "account";
        accountType = "kongregate";
        var j2 = new JSONClass();
        j2["kongregate"] = new JSONData(kongId);
        j2["action"] = "check";
        j["data"] = j2;

        WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), j.ToString());
    }

    public void BackendKongResponse(JSONClass obj)
    {
        Debug.LogFormat("<color=yellow>{0}</color>", obj);

        // Handles replies to both "check" and "set"; any action other than "set" is treated as a
        // check reply.
        switch (obj["action"].Value)
        {
            case "set":
                userId = obj["player"].Value;
                ConnectionManager.Instance.Relog(userId);
                break;

            default:
                userId = obj["player"].Value;

                // "0" is treated as no player bound yet; an id equal to ConnectionManager.userID
                // needs nothing.
                if (userId == "0")
                {
                    SendSet();
                }
                else if (userId != ConnectionManager.userID)
                {
                    ConnectionManager.Instance.ShowExistingAccountPopup(LocalizationManager.Instance.GetText("tid_existing_kong_title"), LocalizationManager.Instance.GetText("tid_existing_kong_desc"), Switch);
                }
                break;
        }
    }

    #endregion kongregate

    #region Other Connect

    public string GetLocalID()
    {
        if (Application.isEditor)
        {
            // In the editor the id is a hash of the UTF-8 bytes of Utils.GetUUID(), so no social
            // login is needed.
            return xxHash.CalculateHash(Encoding.UTF8.GetBytes(Utils.GetUUID())).ToString();
        }

        if (Social.localUser == null)
        {
            ConnectionManager.Instance.SendError("user is null", "user is null");
            // OtherLogged stops on this empty result, so no check is sent.
            return string.Empty;
        }

        return Social.localUser.id;
    }

    /// <summary>
    /// Callback of the existing-account popup; declining sends nothing, so the current player
    /// stays.
    /// </summary>
    public void Switch(bool yes)
    {
        if (yes)
        {
            SendSet();
        }
    }

    public void SendSet()
    {
        var j = new JSONClass();
        j["channel"] = "settings";
        j["type"] = "account";
        var j2 = new JSONClass();
        // The Kongregate id is sent as a string here, while the check request sends it as JSON
        // data.
        j2[accountType] = (accountType == "kongregate") ? kongId.ToString() : GetLocalID();
        j2["action"] = "set";
        j2["uuid"] = Utils.GetUUID();
        j["data"] = j2;

        WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), j.ToString());
    }

    public void OtherLogged()
    {
        otherId = GetLocalID();

        if (string.IsNullOrEmpty(otherId)) return;

        var j = new JSONClass();
        j["channel"] = "settings";
        j["type"] = "account";
        var j2 = new JSONClass();

        accountType = "google_play_games";

        j2[accountType] = new JSONData(otherId);
        j2["action"] = "check";

        j["data"] = j2;

        WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), j.ToString());
    }

    public void Authenticate()
    {
    }

    private void SocialAuthenticate(bool succes)
    {
        Debug.LogFormat("<color=cyan>Authenticate {0}</color>", succes);
        // On success the check flow starts through OtherLogged.
        if (succes)
        {
            Instance.OtherLogged();
        }
    }

    #endregion Other Connect
}
