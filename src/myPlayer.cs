/*
 * Small data holders: celebration records pairing a piece or artifact with its type and an old
 * value or level, and a player's time box progress. A loaded time box keeps its claimed list only
 * when its start matches the configured start for that box; a new one starts now with no claims.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using DarkTonic.MasterAudio;
using SmartLocalization;
using Wooga42GSDK;
using DG.Tweening;

public class PieceCelebrationData
{
	public PieceCelebrationType celebrationType;
	public uint oldValue;
	public PlayerTitanPart ptp;

	public PieceCelebrationData(PieceCelebrationType aCelebrationType, uint aOldValue, PlayerTitanPart aPtp)
	{
		celebrationType = aCelebrationType;
		oldValue = aOldValue;
		ptp = aPtp;
	}
}

public class ArtifactCelebrationData
{
	public ArtifactCelebrationType celebrationType;
	public int level;
	public Artifact artifact;

	public ArtifactCelebrationData(ArtifactCelebrationType aType, Artifact aArtifact, int aLevel)
	{
		celebrationType = aType;
		level = aLevel;
		artifact = aArtifact;
	}
}

public class PlayerTimeBoxData
{
	public int start;
	public List<int> claimed;

	public PlayerTimeBoxData(int aKey, JSONClass obj)
	{
		start = obj["start"].AsInt;
		claimed = new List<int>();
		// When the stored start differs from the configured startTS, the saved claims are dropped
		// and claimed stays empty.
		if (start == GameDataManager.Instance.timeBoxes[aKey].startTS)
		{
			foreach (JSONNode entry in obj["claimed"].AsArray)
			{
				claimed.Add(entry.AsInt);
			}
		}
	}

	public PlayerTimeBoxData()
	{
		start = Utils.GetTimestamp();
		claimed = new List<int>();
	}
}
