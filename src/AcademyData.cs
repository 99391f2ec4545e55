/*
 * Holds an academy level's maximum pilot level and its unlock points.
 */
using UnityEngine;

public class AcademyData {

	public int pilotLevelMax;
	public int unlockPoints;

	public AcademyData(int aPilotLevelMax, int aUnlockPoints){
		pilotLevelMax = aPilotLevelMax;
		unlockPoints = aUnlockPoints;
	}
}
