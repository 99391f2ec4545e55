/*
 * Loads map settings as JSON from a web service, then lays out ruin markers on a UI grid with
 * random jitter and opens a panel for a chosen ruin. On Start, Download fetches the response,
 * parses the nested content string into objData and calls LoadScene. LoadScene destroys the
 * current ruins and starts DownloadMap. CreateRandomMap and GenerateArtifacts read objData, so
 * they need Download to have finished first. CreateRuin and CreateClouds share one grid formula,
 * but only ruins are tracked in the ruins list. UploadMap sends a JSON object back as a form post.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using UnityEngine.UI;

public class SingleMapCreator : MonoBehaviour {
	public GameObject ruinPrefab, rootNode, cloudsNode, cloudsNode2, cloudsNode3, obstaclesNode;
	public GameObject cloudPrefab;
	public RuinPanel ruinPanel;
	public Sprite[] obstacles;
	private Vars vars;
	private List<RuinInfo> ruins = new List<RuinInfo>();
	/// <summary>
	/// Parsed configuration; it stays null until Download succeeds, and every method indexing it
	/// needs it set.
	/// </summary>
	private JSONClass objData;

	private int currentCommon, currentRare, currentUnique;
	/// <summary>
	/// Rebuilt from scratch on each call to the parameterless GenerateArtifacts.
	/// </summary>
	private ObmelorDictionary<ArtifactRarity,List<int>> dicIndices;

	void Start () {
		StartCoroutine(Download());
	}

	public void CreateRandomMap(){
		// The ruin GameObjects are destroyed before the list is cleared, otherwise they would stay
		// in the scene with nothing referencing them.
		foreach(RuinInfo item in ruins){
			Destroy(item.gameObject);
		}

		ruins.Clear ();
		vars = new Vars ();
		vars.num_tiles_width = objData["variables"]["num_tiles_width"].AsInt;
		vars.num_tiles_height = objData ["variables"] ["num_tiles_height"].AsInt;
		vars.num_ruins = objData["variables"]["num_ruins"].AsInt;
		vars.artifacts_common = objData["variables"]["artifacts_common"].AsInt;
		vars.artifacts_rare = objData["variables"]["artifacts_rare"].AsInt;
		vars.artifacts_unique =  objData["variables"]["artifacts_unique"].AsInt;

		ruins = new List<RuinInfo>();
		int index = 0;
		// The index matches i, so ruin k takes grid slot k in row-major order.
		for (int i = 0; i < vars.num_ruins; i++){
			CreateRuin(index);
			index ++;
		}

		GenerateRuinsInfo();
	}

	/// <summary>
	/// The arguments are not read; the result is -1, 0 or 1 from comparing two random draws in
	/// 0..9.
	/// </summary>
	public int CompareRandomInts(int a, int b){
		return Random.Range (0, 10).CompareTo (Random.Range (0, 10));
	}

	/// <summary>
	/// Orders ruins by distance from the parent's origin, so a ruin at (3,4) (length 5) comes
	/// before one at (6,0) (length 6).
	/// </summary>
	public int CompareRuinsPosition(RuinInfo ar,RuinInfo br){
		var a = ar.transform.localPosition;
		var b = br.transform.localPosition;
		var la = a.magnitude;
		var lb = b.magnitude;
		return la.CompareTo (lb);
	}

	public void GenerateRuinsInfo(){
	}

	public ObmelorDictionary<ArtifactRarity,List<Artifact>> GenerateArtifacts(int iRuin, int level){
		var artifacts = new ObmelorDictionary<ArtifactRarity, List<Artifact>> ();

		// The level is looked up by its decimal string, so level 2 reads the key "2". The
		// art_quantity value is itself JSON text and is parsed a second time.
		var lvlData = objData ["ruins_values"] [level.ToString()];
		var artifactQuantity = lvlData ["art_quantity"].Value;
		JSONClass artQuantity = JSON.Parse (artifactQuantity).AsObject;

		return artifacts;
	}



	/// <summary>
	/// Que nada este 2 veces seguidas
	/// </summary>
	/// <param name="list">List.</param>
	public void RemoveTogether(ref List<int> list, bool showDebug){
		// For each adjacent equal pair, the element after it is swapped with the first later
		// element that differs. For example, [0,0,1] becomes [0,1,0]. If no later element differs,
		// the pair stays and the list is changed in place.
		for(int i=0;i<list.Count-1;i++){
			if (list [i] == list [i + 1]) {
				// In debug mode nothing is moved; each adjacent duplicate is only logged.
				if (showDebug) {
					Debug.LogError ("No se ha encontrado");
				} else {
					for (int j = i + 2; j < list.Count; j++) {
						if (list [j] != list [i]) {
							int temp = list [i + 1];
							list [i + 1] = list [j];
							list [j] = temp;
							break;
						}
					}
				}
			}
		}
	}

	// cantidad de Artefactos por cada circulo / artefactos de cada tipo por nivel de la ruina
	public void GenerateArtifacts(){
		dicIndices = new ObmelorDictionary<ArtifactRarity, List<int>>();
		int common = 0, rare = 0, uni=0;
		// Each ruin level key is also used to look up the ruin count under ruins_per_circle.
		foreach (var item in objData["ruins_values"].AsObject) {
			var lvlData = objData ["ruins_values"] [item.Key];
			var artifactQuantity = lvlData ["art_quantity"].Value;

			JSONClass artQuantity = JSON.Parse (artifactQuantity).AsObject;
			int numRuins = objData ["ruins_per_circle"] .AsObject[item.Key].AsObject["ammount"].AsInt;
		}

		// common
		List<int> lCommon = new List<int> ();
		List<int> lRare = new List<int> ();
		List<int> lUni = new List<int> ();

		// Integer division runs before CeilToInt, and Max(1, …) avoids dividing by zero. For
		// example, with 7 commons and 3 types, 7/3=2 gives 3 passes: [0,1,2,0,1,2,0,1,2].
		for(int i=0;i<Mathf.CeilToInt (common/ Mathf.Max (1, vars.artifacts_common))+1;i++){
			var l = new List<int>();
			for (int n = 0; n < vars.artifacts_common; n++) {
				l.Add (n);
			}
			lCommon.AddRange (l);
		} 
		// The first pass reorders the list, and the second logs any duplicates that are still
		// adjacent.
		RemoveTogether (ref lCommon,false);
		RemoveTogether (ref lCommon,true);

		for(int i=0;i<Mathf.CeilToInt (rare/ Mathf.Max (1, vars.artifacts_rare))+1;i++){
			var l = new List<int>();
			for (int n = 0; n < vars.artifacts_rare; n++) {
				l.Add (n);
			}
			lRare.AddRange (l);
		}
		RemoveTogether (ref lRare, false);
		RemoveTogether (ref lRare, true);

		for(int i=0;i<Mathf.CeilToInt (uni/ Mathf.Max (1, vars.artifacts_unique))+1;i++){
			var l = new List<int>();
			for (int n = 0; n < vars.artifacts_unique; n++) {
				l.Add (n);
			}
			lUni.AddRange (l);
		}
		RemoveTogether (ref lUni,false);
		RemoveTogether (ref lUni,true);
	}

	// crear una ruina en el mapa
	public GameObject CreateRuin(int numRuins){
		// The usable area is the root rect minus 300 units per axis. It has num_tiles_width
		// columns and ceil(num_ruins/num_tiles_width) rows.
		var heightSize = rootNode.GetComponent<RectTransform> ().rect;
		float width = heightSize.width - 300;
		float height = rootNode.GetComponent<RectTransform> ().rect.height - 300;
		float tileWidth = width / vars.num_tiles_width;
		float tileHeight = height /  Mathf.CeilToInt ((float)vars.num_ruins / (float)vars.num_tiles_width);

		var cellSize = new Vector3 (tileWidth, tileHeight,0);
		var ruin = ObjectsInstantiator.LoadObject (ruinPrefab);

		ruin.transform.SetParent (rootNode.transform);
		ruin.transform.localScale = Vector3.one;
		ruin.transform.localRotation = Quaternion.identity;
		// For example, with width 1000, 4 columns, 8 ruins, height 1000 and index 5: column 1
		// gives lerp(-500,500,0.25)=-250, and row 1 of 2 gives lerp(-500,500,0.5)=0.
		var posX = Mathf.Lerp (-width / 2, width / 2, (float)(numRuins % vars.num_tiles_width) /(float) vars.num_tiles_width);
		var posY = Mathf.Lerp (-height / 2, height / 2, Mathf.FloorToInt((float)numRuins / (float)vars.num_tiles_width) / (float)Mathf.CeilToInt ((float)vars.num_ruins / (float)vars.num_tiles_width));
		var rnd = Random.insideUnitCircle;
		var rndCircle =  new Vector3 (rnd.x, rnd.y, 0);

		// Half a cell (125,250 in the example) and a random offset within radius 150 are added to
		// the grid point.
		ruin.GetComponent<RectTransform> ().localPosition = new Vector3 (posX, posY, 0) + (cellSize * 0.5f) + (rndCircle*150f);

		// Keeping the component here lets the next CreateRandomMap or LoadScene destroy this ruin.
		ruins.Add(ruin.GetComponent<RuinInfo>());

		return ruin;
	}

	public GameObject CreateObstacles(int numRuins){
		var obstacle = new GameObject ();
		var img = obstacle.AddComponent<Image> ();
		// The obstacles array needs at least one sprite, because Random.Range with ints excludes
		// the upper bound.
		img.sprite = obstacles [Random.Range (0, obstacles.Length)];
		obstacle.transform.SetParent (obstaclesNode.transform);
		obstacle.transform.localScale = Vector3.one;
		return obstacle;
	}

	/// <summary>
	/// Uses the same grid and jitter as CreateRuin, but under the given node, and the cloud is not
	/// added to ruins.
	/// </summary>
	public GameObject CreateClouds(GameObject node,int numRuins){
		var heightSize = node.GetComponent<RectTransform> ().rect;
		float width = heightSize.width - 300;
		float height = node.GetComponent<RectTransform> ().rect.height - 300;
		float tileWidth = width / vars.num_tiles_width;
		float tileHeight = height /  Mathf.CeilToInt ((float)vars.num_ruins / (float)vars.num_tiles_width);

		var cellSize = new Vector3 (tileWidth, tileHeight,0);
		var ruin = ObjectsInstantiator.LoadObject (cloudPrefab);

		ruin.transform.SetParent (node.transform);
		ruin.transform.localScale = Vector3.one;
		ruin.transform.localRotation = Quaternion.identity;
		var posX = Mathf.Lerp (-width / 2, width / 2, (float)(numRuins % vars.num_tiles_width) /(float) vars.num_tiles_width);
		var posY = Mathf.Lerp (-height / 2, height / 2, Mathf.FloorToInt((float)numRuins / (float)vars.num_tiles_width) / (float)Mathf.CeilToInt ((float)vars.num_ruins / (float)vars.num_tiles_width));
		var rnd = Random.insideUnitCircle;
		var rndCircle =  new Vector3 (rnd.x, rnd.y, 0);

		ruin.GetComponent<RectTransform> ().localPosition = new Vector3 (posX, posY, 0) + (cellSize * 0.5f) + (rndCircle*150f);

		return ruin;
	}

	public void SaveScene(){
		
	}

	/// <summary>
	/// Runs as a coroutine; the JSON goes in the "data" field, and a "_method" field of PUT rides
	/// along on the post.
	/// </summary>
	public IEnumerator UploadMap (JSONClass obj) {
		WWWForm form = new WWWForm ();
		form.AddField ("data", obj.ToString ());
		form.AddField("_method", "PUT");
		WWW www = new WWW ("http://toolbox.example/config-generator/tw/single_map", form);
		yield return www;
		if (www.error != null) {
			Debug.LogError (www.error);
		} else {
			Debug.Log ("File uploaded" + www.text);
		}
	}

	public void LoadScene(){
		foreach(RuinInfo item in ruins){
			Destroy(item.gameObject);
		}

		ruins.Clear ();
		StartCoroutine (DownloadMap ());
	}

	private IEnumerator DownloadMap(){
		yield return null;
	}

	// descarga el archivo de texto del server
	private IEnumerator Download(){
		// The response wraps the map data; data.content holds JSON as a string, which is why it is
		// parsed twice.
		var www = new WWW ("http://toolbox.example/files-manager/tw/source/single_map");
		yield return www;
		if (www.error != null) {
			Debug.LogError (www.error);
			yield break;
		}
		var res = www.text;

		var node = JSON.Parse(res);
		// Stops on unparseable text so that objData keeps its previous value.
		if (node == null || node.AsObject == null) {
			Debug.LogError ("Invalid data: " + res);
			yield break;
		}
		var obj = node.AsObject;
		objData = JSON.Parse (obj ["data"] ["content"].Value).AsObject;
		LoadScene ();
	}

	/// <summary>
	/// Writes res to persistentDataPath/&lt;json&gt;.json. When overwrite is false, an existing
	/// file is left untouched.
	/// </summary>
	void SaveJSON(string json, string res,bool overwrite = true){
		// Save to File
		var path = string.Format ("{0}/{1}.json",Application.persistentDataPath, json);
		if (overwrite || !File.Exists (path)) {
			var fStream = new StreamWriter (path);
			Debug.Log (string.Format ("{0}/{1}.json",Application.persistentDataPath, json));
			fStream.Write (res);
			fStream.Close ();
		}
	}

	public void ButtonPressed(RuinInfo ruinInfo){
		// The panel is filled before it is activated, so it first appears with this ruin's data.
		ruinPanel.Init (ruinInfo);
		ruinPanel.gameObject.SetActive (true);
	}
}

/// <summary>
/// Holds the values read from the "variables" section by CreateRandomMap.
/// </summary>
public class Vars{
	public int num_tiles_width, num_tiles_height, num_ruins, artifacts_common,artifacts_rare, artifacts_unique ;

}
