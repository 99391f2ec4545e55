/*
 * Builds the message_send command to another player, which can also carry resources, titan pieces
 * and artifacts. It is either rebuilt from a received JSON object or made from the message parts,
 * which are turned into the same three JSON values. ToJSON then writes only the non-empty
 * sections, plus the text, the recipient as an int and the timestamp.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;
using UnityEngine;

public class SendAlliancePlayerMessageCommand : Command
{
	private string to;
	private string text;

	JSONClass res;
	JSONClass ars;
	JSONArray pis;

	public SendAlliancePlayerMessageCommand(JSONClass objData)
	{
		this.id = objData["cmd"].Value;
		this.ts = objData["ts"].AsInt;
		this.to = objData["to"].Value;
		this.text = objData["text"].Value;
		this.res = objData["resources"].AsObject;
		this.ars = objData["artifacts"].AsObject;
		this.pis = objData["pieces"].AsArray;
	}

	public SendAlliancePlayerMessageCommand (string aTo, string aText, List<KeyValuePair<string, PlayerTitanPart>> pieces,
	                                         List<Artifact> artifacts, int aT, int aU)
	{
		this.id = "message_send";
		this.ts = Utils.GetTimestamp();
		this.to = aTo;
		// Only this constructor escapes the text for URLs; the JSON-based one stores the text
		// exactly as received.
		this.text = WWW.EscapeURL(aText);

		// Resources
		JSONClass r = new JSONClass();
		// Amounts of zero or less are left out, so r may stay empty and resources is then not
		// sent.
		if (aT > 0)
			r.Add("t", new JSONData(aT));
		if (aU > 0)
			r.Add("u", new JSONData(aU));

		// Get the UIDs and sort them
		List<int> uids = new List<int>();
		foreach(KeyValuePair<string, PlayerTitanPart> p in pieces)
		{
			uids.Add (int.Parse(p.Key));
		}
		uids.Sort ();

		JSONArray pi = new JSONArray();
		foreach (int id in uids) {
			pi.Add (new JSONData (id));
		}

		// Artifacts
		JSONClass a = new JSONClass();
		// Sorts the caller's artifact list in place by name, and repeated names are then counted,
		// so two of the same artifact become {name: 2}.
		artifacts.Sort(new System.Comparison<Artifact>(CompareArtifactsOrder));
		foreach(Artifact art in artifacts)
		{
			if (a.ContainsKey(art.name))
				a[art.name] = new JSONData(int.Parse(a[art.name]) + 1);
			else
				a.Add(art.name, new JSONData(1));
		}

		// Set values
		this.pis = pi;
		this.ars = a;
		this.res = r;
	}

	private int CompareArtifactsOrder(Artifact a, Artifact b)
	{
		return a.name.CompareTo(b.name);
	}

	public override JSONClass ToJSON ()
	{
		JSONClass objData = new JSONClass();

		if (this.ars.Count > 0)
			objData["artifacts"] = this.ars;
		objData["cmd"] = this.id;
		if (this.pis.Count > 0)
			objData["pieces"] = this.pis;
		if (this.res.ContainsKey("t") || this.res.ContainsKey("u"))
			objData["resources"] = this.res;
		objData["text"] = new JSONData(this.text);
		objData["to"] = new JSONData(int.Parse(this.to));
		objData["ts"] = new JSONData(this.ts);

		return objData;
	}
}
