/*
 * Holds a player-versus-player battle result read from server JSON: resource amounts t and u,
 * total power, an id, the titan pieces, the artifacts and per-titan pilot data. It can also write
 * itself back to JSON.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class PVPResultData
{
	
	public string id;
	public int t;
	public int u;
	
	public int total_power;
	
	public List<PlayerTitanPart> titanParts;
	public List<Artifact> artifacts;
	
	public List<PVPTitanData> titanData;
	
	public PVPResultData ()
    {
		this.titanParts = new List<PlayerTitanPart> ();
		this.artifacts = new List<Artifact> ();
		this.titanData = new List<PVPTitanData> ();
	}
	
	/// <summary>
	/// The lists are created before parsing, so they exist even when the server arrays are empty.
	/// </summary>
	public PVPResultData (JSONClass obj)
    {		
		this.titanParts = new List<PlayerTitanPart> ();
		this.artifacts = new List<Artifact> ();
		this.titanData = new List<PVPTitanData> ();
		
		this.t = obj ["resources"].AsObject ["t"].AsInt;
        this.u = obj ["resources"].AsObject ["u"].AsInt;

        this.total_power = obj["total_power"].AsInt;

        this.id = obj["id"].Value;
        
		JSONArray pieces = obj ["pieces"].AsArray;
		
        foreach (JSONNode piece in pieces) 
        {
			JSONClass pieceObj = piece.AsObject;

			PlayerTitanPart titanPart = PlayerTitanPart.CreateUselessTitanPart (pieceObj);
			this.titanParts.Add (titanPart);
		}		
		
		JSONClass arts = obj ["artifacts"].AsObject;
		
		// The artifacts object maps a rarity name to a count and is expanded into that many
		// Artifact objects; e.g. {"rare": 2} adds two artifacts of rarity RARE. The key is
		// upper-cased before Enum.Parse, which throws for a name that matches no ArtifactRarity
		// member.
		foreach (KeyValuePair<string, JSONNode> kp in arts) 
        {			
			for (int i = 0; i < kp.Value.AsInt; i++) 
            {
				Artifact a = new Artifact ((ArtifactRarity)(int)Enum.Parse (typeof(ArtifactRarity), kp.Key.ToUpper ()));
				
				this.artifacts.Add (a);
			}			
		}
		
		JSONArray titansData = obj["titans"].AsArray;
		
		foreach (JSONNode titanData in titansData) 
        {
			JSONClass titanDataObj = titanData.AsObject;
			
			PVPTitanData titanPower = new PVPTitanData (titanDataObj);
			this.titanData.Add (titanPower);
		}        
	}
	
    /// <summary>
    /// Writes t and u at the root and names the lists titanParts, artifacts and titanData, a layout
    /// that differs from the keys the JSONClass constructor reads.
    /// </summary>
    public JSONClass CreateJSONData()
    {
		JSONClass root = new JSONClass();

        root["id"] = this.id;
        root["t"] = new JSONData(this.t);
        root["u"] = new JSONData(this.u);
        root["total_power"] = new JSONData(this.total_power);

        JSONArray titanParts = new JSONArray();
        foreach (PlayerTitanPart titanPart in this.titanParts)
        {
            titanParts.Add(titanPart.CreateJSONData());
        }

        JSONArray artifacts = new JSONArray();
        foreach (Artifact artifact in this.artifacts)
        {
            artifacts.Add(artifact.CreateJSONData());
        }

        JSONArray titanData = new JSONArray();
        foreach (PVPTitanData titan in this.titanData)
        {
            titanData.Add(titan.CreateJSONData());
        }

        root["titanParts"] = titanParts;
        root["artifacts"] = artifacts;
        root["titanData"] = titanData;

		return root;
    }
}
