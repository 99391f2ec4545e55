using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using Math = System.Math;
using Random = UnityEngine.Random;

using SimpleJSON;

/// <summary>
/// Titan fuser stats table. This cames up when the player is rankin up, showing the improvement.
/// It is shown on top of the default stats table when the FusionController detects a Rank Up scenario
/// </summary>
public class TitanFuserStatsTable : MonoBehaviour 
{
	/// <summary>
	/// The lines.
	/// </summary>
	public TitanFuserStatsLine[] lines;
	/// <summary>
	/// The titan that would be present after the fuse process.
	/// </summary>
	public Titan newTitan;
	/// <summary>
	/// The current titan.
	/// </summary>
	public Titan titan;
	/// <summary>
	/// The icon class.
	/// </summary>
	public Image classIcon;

	/// <summary>
	/// The progress bar old. Shows where the experience % marker for the current titan would be.
	/// </summary>
	public Slider progressBarOld;
	/// <summary>
	/// The progress bar new. Shows where the experience % marker for the titan after fusing would be.
	/// </summary>
	public Slider progressBarNew;

	/// <summary>
	/// The progress bar rank. Shows the remaining percentage of upgrading a rank.
	/// </summary>
	public Slider progressBarRank;

	/// <summary>
	/// The rank panel. GameObject that shows the experience progress bar.
	/// </summary>
	public GameObject rankPanel;
	/// <summary>
	/// The level panel. GameObject that shows the current titan level progress bar..
	/// </summary>
	public GameObject levelPanel;

	/// <summary>
	/// The max level reached. In case the current titan is already at max level.
	/// </summary>
	public Text maxLevelReached;
	/// <summary>
	/// The max rank reached. The music titan cannot rank up.
	/// </summary>
	public Text maxRankReached;
	/// <summary>
	/// The lbl level up.
	/// </summary>
	public Text lblLevelUp;

	/// <summary>
	/// The button go to rank button.
	/// </summary>
	public Button btnGoToRank;

	/// <summary>
	/// The stats container.
	/// </summary>
	public GameObject rootStats;

	/// <summary>
	/// The lbl titan name.
	/// </summary>
	public Text lblTitanName;
	/// <summary>
	/// The lbl titan level.
	/// </summary>
	public Text lblTitanLevel;

	/// <summary>
	/// 5 stars.
	/// </summary>
	public GameObject[] stars;

	/// <summary>
	/// The line that would show the "rank up" result.
	/// </summary>
	public TitanFuserStatsLine lineRank;
	/// <summary>
	/// The line that would show the "level up" result.
	/// </summary>
	public TitanFuserStatsLine lineLevel;

	/// <summary>
	/// The controller.
	/// </summary>
	FusionController controller;

	/// <summary>
	/// Raises the destroy event. Pro-active clean up
	/// </summary>
	void OnDestroy()
	{
		controller = null;
		maxLevelReached = null;
		lblLevelUp = null;
		progressBarOld = null;
		progressBarNew = null;
		progressBarRank = null;
		rankPanel = null;
		levelPanel = null;
		newTitan = null;
		titan = null;
		rootStats = null;
		lblTitanName = null;
		lblTitanLevel = null;
		CleanUpUtils.CleanUp(ref stars);
		CleanUpUtils.CleanUp(ref lines);
		CleanUpUtils.CleanUp(ref classIcon);
	}

	/// <summary>
	/// Init the specified table, making a provisional titan creation, used when upgrading level.
	/// </summary>
	/// <param name="aTitan">A titan.</param>
	/// <param name="materials">Materials.</param>
	/// <param name="aController">A controller.</param>
	public void Init(Titan aTitan, PieceButtonController[] materials, FusionController aController)
	{
		titan = aTitan;
		controller = aController;

		List<PlayerTitanPart> parts = new List<PlayerTitanPart>();
		foreach(PieceButtonController pbc in materials)
		{
			if(pbc != null)
				parts.Add(pbc.ptp);
		}

		//Levelling up needs a provisional Titan.
		newTitan = titan.Fuse(parts, false);
		
		CommonInit();
	}

	/// <summary>
	/// Commons the init.
	/// </summary>
	public void CommonInit()
	{
		foreach(TitanFuserStatsLine line in lines)
		{
			line.Init();
		}

		SetStats();
	}
	
	/// <summary>
	/// Init the specified table, in case the player ranks up.
	/// </summary>
	/// <param name="aTitan">A titan.</param>
	/// <param name="aController">A controller.</param>
	public void Init(Titan aTitan, FusionController aController)
	{
		titan = aTitan;
		controller = aController;
		
		//if the titan level is not max, means you will just level up
		if(titan.level != titan.maxLevel)
			newTitan = titan;
		else
			newTitan = titan.RankUp(false); //otherwise it will rank up

		foreach(TitanFuserStatsLine line in lines)
		{
			line.Init();
		}

		SetStats();
	}

	/// <summary>
	/// Buttons the go to rank pressed. Close actual fusing of equipment and go to the fuser again.
	/// </summary>
	public void GoToRankUpPressed()
	{
		// Close
		controller.GoToFuser();
	}

	/// <summary>
	/// Sets the stats.
	/// </summary>
	public void SetStats()
	{
		// Name and class icon
		lblTitanName.text = titan.titanData.name;
		classIcon.sprite = SharedImagesManagerEx.Instance.GetClassIcon(titan.titanClass);
		classIcon.SetNativeSize();
		
		// Stars
		int star = 0;
		foreach(GameObject starAux in stars)
		{//total stars are 5, showing depending on titan stars
			starAux.gameObject.SetActive(star <= (int)titan.titanData.category);
			star++;
		}

		// Labels and progress-bars
		lblTitanLevel.text = string.Format("{0} {1}/{2}", LocalizationManager.Instance.GetText("tid_academy_level"), titan.level, titan.maxLevel);
		
		int minXP, maxXP;
		float minBarXP, maxBarXP;
		Utils.GetRankXP(titan.rank, out minXP, out maxXP, out minBarXP, out maxBarXP);

		bool showMax = titan.maxLevel == titan.level;

		lblTitanLevel.color = showMax ? new Color(1f, 0.6f, 0f) : Color.white;

		bool showMaxRankReached = titan != null && titan.rank < GameDataManager.Instance.objFuse["const"].AsObject["rank_max"].AsInt;
		
		// Max level, need to rank up
		maxLevelReached.gameObject.SetActive(showMaxRankReached && controller.subStatus == FusionController.FusionSubStatus.PIECES && (showMax || titan.maxLevel == 0));

		// Max rank, myths and mosaics cannot rank up
		maxRankReached.gameObject.SetActive(!showMaxRankReached && titan.maxLevel == 0);
		btnGoToRank.gameObject.SetActive(maxLevelReached.gameObject.activeSelf && showMaxRankReached);

		rootStats.gameObject.SetActive((!maxRankReached.gameObject.activeSelf && !maxLevelReached.gameObject.activeSelf) || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);

		//Key for the fusing material by titan class and category
		string keyCost = titan.titanData.titanClass.ToString().ToLower() + "_" + titan.titanData.category.ToString().ToLower();
		//Titanium and Uranium costs for the next rank
		int titaniumCost = GameDataManager.Instance.objFuse["rank_" + (titan.rank + 1)].AsObject[keyCost].AsObject["t"].AsInt; 
		int uraniumCost  = GameDataManager.Instance.objFuse["rank_" + (titan.rank + 1)].AsObject[keyCost].AsObject["u"].AsInt;

		//Only player without the tutorial, and for the first rank up is shown
		if(maxLevelReached.gameObject.activeSelf)
		{
			if(showMaxRankReached)
			{
				if(!PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.RANKUP.ToString().ToLower()))
				{
					if(titaniumCost <= PlayerManager.Instance.player.GetTitanium() && uraniumCost <= PlayerManager.Instance.player.GetUranium())
					{
						TutorialManager.instance.StartRankupTut();
					}
				}
			}
		}

		lblLevelUp.gameObject.SetActive(controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS && !showMax);
		lineLevel.gameObject.SetActive(controller.subStatus == FusionController.FusionSubStatus.PIECES);
		lineRank.gameObject.SetActive(controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);

		//Progress bar shows where the titan would be in the experience track after leveling up
		progressBarOld.value = Mathf.InverseLerp(minBarXP, maxBarXP, titan.xp) * 0.8f + 0.12f;
		progressBarNew.value = Mathf.InverseLerp(minBarXP, maxBarXP, newTitan.xp) * 0.8f + 0.12f;

		// Lines with stats. Each line knows if it need to update their stats thanks to their enum TitanStatsTypes
		foreach(TitanFuserStatsLine line in lines)
		{
			switch(line.titanStat)
			{
			case TitanStatsType.ARMOR:
				line.SetValue(titan.stats.armor, newTitan.stats.armor, !showMax || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
				break;
			case TitanStatsType.BALISTIC_RESISTANCE:
				line.SetValue(titan.stats.balisticResistance, newTitan.stats.balisticResistance, !showMax || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS, true);
				break;
			case TitanStatsType.ENERGY_RESISTANCE:
				line.SetValue(titan.stats.energyResistance, newTitan.stats.energyResistance, !showMax || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS, true);
				break;
			case TitanStatsType.MELEE_DAMAGE:
				line.SetValue(titan.stats.meleeDamage + titan.stats.rangeDamage, newTitan.stats.meleeDamage + newTitan.stats.rangeDamage, !showMax || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
				break;
			case TitanStatsType.LEVEL:
				line.SetValue(titan.level, newTitan.level, !showMax || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
				break;
			case TitanStatsType.RANK:
				line.SetValue((uint)titan.rank, (uint)newTitan.rank, !showMax || controller.subStatus == FusionController.FusionSubStatus.ARTIFACTS);
				break;
			default:
				break;
			}
		}
	}
}
