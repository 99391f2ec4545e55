/*
 * Carries a celebration type and pilot name, plus damage, armor, speed and res values that are
 * stored separately through SetStats.
 */
using UnityEngine;

public class PilotCelebrationData {

	public PilotCelebrationType celebrationType;
	public string pilot;
	public int oldDamage;
	public int oldArmor;
	public int oldSpeed;
	public int oldRes;

	public PilotCelebrationData(PilotCelebrationType aCelebrationType, string aPilot)
	{
		celebrationType = aCelebrationType;
		pilot = aPilot;
	}

	public void SetStats(int aDamage, int aArmor, int aSpeed, int aRes){
		oldDamage = aDamage;
		oldArmor = aArmor;
		oldSpeed = aSpeed;
		oldRes = aRes;
	}
}
