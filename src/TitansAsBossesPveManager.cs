/*
 * Builds boss titans from per-boss JSON and stores each under its key. A cloned pilot with its
 * skills is registered for each boss in MegaManagerBattle.pilotsCloned.
 */
using UnityEngine;
using SimpleJSON;

public class TitansAsBossesPveManager {
	public ObmelorDictionary<int, Titan> bossesTitanes;
    

	public TitansAsBossesPveManager(ObmelorDictionary<int, JSONClass> titansData) {
		bossesTitanes = new ObmelorDictionary<int, Titan>();

		int idTitan = 1000;
		
		foreach(var a in titansData) {
			// The incoming JSON is changed: its "uid" is written before creation, and t.uid is
			// then replaced by the matching collection entry id.
			a.Value["uid"] = new JSONData(idTitan);
			Titan t = Titan.CreateForPve(a.Value);
            t.uid = GameDataManager.Instance.GetTitanCollectionData(t.titanClass, t.body.titanPart.titanCategory, t.arm_right.titanPart.attackType, t.body.titanPart.partModification).id.ToString();

            foreach (var p in GameDataManager.Instance.pilots)
            {              
                // Only the first pilot with a matching name is cloned; with no match the boss gets
                // no pilot.
                if (p.Value.name == a.Value["pilot"].Value)
                {
                    PlayerPilot ppp = new PlayerPilot(p.Value);
                    ppp.bossTitan = t;
                    ppp.skills = new ObmelorDictionary<string, int>();
                    foreach (var sk in a.Value["skills"].AsObject)
                    {
                        ppp.skills.Add(sk.Key, sk.Value.AsInt);
                    }
                    MegaManagerBattle.pilotsCloned.Add(ppp);
                    break;
                }
            }

            
			

			bossesTitanes.Add(a.Key, t);
		}

        
	}

    public static int GetBossTitanIdBasedOnBigTurretId(int id)
    {
        // Example: 1000005 gives 5.
        return id - 1000000;
    }

}
