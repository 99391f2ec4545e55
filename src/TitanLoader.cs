/*
 * Builds a part catalogue from forge.json and a numbered list of titan definitions from
 * collections.json, both read from Application.persistentDataPath, then assembles and shows one
 * titan at a time. Start loads parts first, then titans, because LoadCurrentTitan needs both:
 * titanTypes by index and each part by key in partInfo. The arrow keys move currentId and rebuild
 * the shown titan, deriving part keys from its class, category, modification and attack type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using SimpleJSON;

public class TitanLoader : MonoBehaviour {

	public ObmelorDictionary<string, CollectionData> collections;

	public int currentId;
	public CamRTTitan camRT;
	public Image img;
	public ObmelorDictionary<int, TitanCollectionData> titanTypes;
	public BasicTitanVisualizer visualizer;
	public ObmelorDictionary<string, TitanPart> partInfo;

	public Image btnSave;
	public Text lblName;
	// Use this for initialization
	void Start () {
		LoadChances();
		LoadCollections();
		LoadCurrentTitan();
	}

	public static int screenX = 1024;
	public static int screenY = 768;
	// Update is called once per frame
	void Update () {
		// C# remainder keeps the sign, so stepping left from 0 gives -1 % Count = -1, which the
		// check below turns into Count-1; with 5 titans, 0 wraps to 4.
		if(Input.GetKeyDown(KeyCode.LeftArrow)) {
			currentId--;
			currentId %= titanTypes.Count;
			if(currentId < 0) {
				currentId = titanTypes.Count-1;
			}
			LoadCurrentTitan();
		} else if(Input.GetKeyDown(KeyCode.RightArrow)) {
			// Stepping right wraps through the remainder alone: with 5 titans, 4 becomes 5 and
			// then 0.
			currentId++;
			currentId %= titanTypes.Count;
			LoadCurrentTitan();
		}
	}

	private void LoadCollections() {
		// Titan entries sit under the "titans" object; each key must parse as an int, or int.Parse
		// throws, and it becomes both the dictionary key and the data's id.
		StreamReader r = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "collections"));
		string res = r.ReadToEnd();
		r.Close();
		JSONClass jsonObj = JSON.Parse(res).AsObject;
		titanTypes = new ObmelorDictionary<int, TitanCollectionData>();
        foreach (KeyValuePair<string, JSONNode> pair in jsonObj["titans"].AsObject) {
            TitanClass t_class = Utils.GetClassByString(pair.Value.AsObject["class"]);
            TitanCategory t_cat = Utils.GetCategoryByString(pair.Value.AsObject["cat"]);
            AttackType t_attack = Utils.GetAttackTypeByString(pair.Value.AsObject["attack"]);
            TitanPartModification t_mod = Utils.GetModificationByString(pair.Value.AsObject["mod"]);

            titanTypes[int.Parse(pair.Key)] = new TitanCollectionData(int.Parse(pair.Key), t_class, t_cat, t_attack, t_mod, true);
        }
	}

    private void LoadCurrentTitan()
    {
        // Keys are read as one-based while currentId is zero-based, so index 0 shows the titan
        // stored under key 1.
        TitanCollectionData data = titanTypes[currentId + 1];
        PlayerTitanPart arms = CreateCloudTitanPart(TitanPartType.ARM, data.titanClass, data.modification, data.category, data.attackType.ToString().ToLower());
        PlayerTitanPart legs = CreateCloudTitanPart(TitanPartType.LEGS, data.titanClass, data.modification, data.category, data.attackType.ToString().ToLower());
        PlayerTitanPart body = CreateCloudTitanPart(TitanPartType.BODY, data.titanClass, data.modification, data.category, data.attackType.ToString().ToLower());
        
        Titan t = new Titan();
        t.titanClass = data.titanClass;
        // One arm part serves both sides; the visualizer receives it twice, once per TitanArm
        // side.
        t.arm_left = arms;
        t.arm_right = arms;
        t.legs = legs;
        t.body = body;

        visualizer.Init(data.titanClass, t.IsHero());
        // Body and legs pass TitanArm.NONE; only the arms name a side.
        visualizer.SetPiece(TitanArm.NONE, body);
        visualizer.SetPiece(TitanArm.NONE, legs);
        visualizer.SetPiece(TitanArm.LEFT, arms);
        visualizer.SetPiece(TitanArm.RIGHT, arms);
    }

	public PlayerTitanPart CreateCloudTitanPart(TitanPartType tpt, TitanClass tc, TitanPartModification tpm, TitanCategory tcat, string attackType) {
		PlayerTitanPart pp = new PlayerTitanPart();
		
		// Keys are lowercase class_category_modification_type; arms insert the attack type before
		// the type, giving class_category_modification_attack_arm, so each attack type can have
		// its own arm.
		string id = string.Empty;
		if(tpt == TitanPartType.ARM){
			id = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), attackType + "_" + tpt.ToString().ToLower());
		} else {
			id = string.Format("{0}_{1}_{2}_{3}", tc.ToString().ToLower(), tcat.ToString().ToLower(), tpm.ToString().ToLower(), tpt.ToString().ToLower());
		}
		pp.titanPart = partInfo[id];
		return pp;
	}

	private void LoadChances() {
		StreamReader r = new StreamReader(string.Format("{0}/{1}.json", Application.persistentDataPath, "forge"));
		string res = r.ReadToEnd();
		r.Close();

		JSONClass jsonObj = JSON.Parse(res).AsObject;

		JSONClass constants = jsonObj["const"].AsObject;
		JSONArray classes = constants["class"].AsArray;
		JSONArray part_tank = constants["part_tank"].AsArray;
		JSONArray part_support = constants["part_support"].AsArray;
		JSONArray part_ranged = constants["part_ranged"].AsArray;
		JSONArray parts_cat = constants["cat"].AsArray;
		JSONArray parts_mod = constants["mod"].AsArray;
		
		partInfo = new ObmelorDictionary<string, TitanPart>();

		// Crosses every part id listed for a class with every category and modification: 3 part
		// ids, 2 categories and 4 modifications give 24 TitanPart entries, each stored under its
		// own Id().
		foreach(JSONNode jClass in classes) {
			string tClass = jClass.Value;

			JSONArray tParts = null;
			if(tClass == "tank") {
				tParts = part_tank;
			} else if(tClass == "ranged") {
				tParts = part_ranged;
			} else if(tClass == "support") {
				tParts = part_support;
			}

			foreach(JSONNode jPartId in tParts) {
				string tPartId = jPartId.Value;

				foreach(JSONNode jCategory in parts_cat) {
					string tCategory = jCategory.Value;
					foreach(JSONNode jModification in parts_mod) {
						string tModification = jModification.Value;

						string tPartKey = string.Format("{0}_{1}_{2}", tPartId, tCategory, tModification);
						
						TitanPart part = new TitanPart(tClass, tPartKey);
						partInfo[part.Id()] = part;
					}
				}
				
			}
		}
	}

	public void SaveScreenshot() {
	}
}
