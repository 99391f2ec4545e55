/*
 * Keeps the single Player model, created lazily on first access to Instance. It also builds the
 * subject and body of feedback e-mails from the player's name, user id and device details.
 */
using System;
using SimpleJSON;
using UnityEngine;

// Player Model

public class PlayerManager
{
    private static PlayerManager _instance;

    public Player player;

    public static PlayerManager Instance
    { 
        get
        {
            if (_instance == null)
                _instance = new PlayerManager();

            return _instance;
        }
    }

    public void Init()
    {
        // player stays null until Init or SetInitPlayer runs, and each call replaces the previous
        // Player.
        this.player = new Player();
        this.player.Init();
    }

    public PlayerBuilding GetBuildingByBuldingType(BuildingType buildingType)
    {
        return player.GetBuildingByBuildingType(buildingType);
    }

    public void SetInitPlayer()
    {
        this.player = new Player();
        
		this.player.SetInitState();
	}

    public string GetFeedbackSubject()
    {
        return string.Format("FORGE Feedback [ref: {0}]", ConnectionManager.userID);
    }

    /// <summary>
    /// Reads player, so Init or SetInitPlayer must have run first.
    /// </summary>
    public string GetFeedbackBody()
    {
        string body = "[Thanks for playing FORGE! Please enter your feedback here]\n\n\n";
        body += "\n\n====================";
        // A player without an alliance name is shown as "Player" followed by the user id; e.g. id
        // 42 gives "Player 42".
        if (String.IsNullOrEmpty(player.playerAllianceName))
        {
            body += "\n- User Name: Player " + ConnectionManager.userID;
        }
        else
        {
            body += "\n- User Name: " + player.playerAllianceName;
        }
        body += "\n- User Id: " + ConnectionManager.userID + "\n- Device: " + ConnectionManager.DeviceModel + "\n- OS: " +
                WWW.UnEscapeURL(ConnectionManager.OSName) + "\n- Game Version: " + BundleVersionBindings.BundleVersion;

        return body;
    }
}
