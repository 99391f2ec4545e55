/*
 * Drives the main base button's upgrade timer and progress bar from the building's upgrade start
 * time and the next level's upgrade duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainBaseButton : BuildingButton
{
    MainBaseBuilding pb;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	public override void Init ()
	{	    
	    pb = (MainBaseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.MAIN_BASE);
	    
		base.Init();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!initialized)
		{
			return;
		}
		
		// An upgrade has started and its end, start plus duration, is already past, so both are
		// hidden.
		if (pb.upgradeTime > 0 && pb.upgradeTime + pb.buildingData.GetUpgradeTime(pb.currentLevel+1) < Utils.GetTimestamp())
		{
			timer.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(false);
		}
		else if (pb.upgradeTime > 0)
		{
			int upgradeStart = pb.upgradeTime;
			int upgradeEnd = pb.upgradeTime + pb.buildingData.GetUpgradeTime(pb.currentLevel+1);
			int actual = Utils.GetTimestamp();
			// The remaining time is shown as a bare number; at exactly zero the visibility of both
			// is left unchanged.
			int timeMus = upgradeEnd - actual;
			timer.text = timeMus.ToString();
			
			if (timeMus > 0)
			{
				timer.gameObject.SetActive(true);
				progressBar.gameObject.SetActive(true);
				
				progressBar.value = Utils.GetProgressBarValue(upgradeStart, pb.buildingData.GetUpgradeTime(pb.currentLevel+1));
		    }
		}
		else
		{
			timer.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(false);
		}
	}
}
