/*
 * Simulates 1000 trials to estimate the average number of dice needed to assemble two titans, and
 * separately downloads an asset bundle whose texture becomes the sprite of the assigned Image.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Mierda : MonoBehaviour
{
	private const string _URL = "https://assets.example/asset_bundles/";

	public Texture2D tankSprite;
	public Texture2D supportSprite;
	public Texture2D rangedSprite;
	public Image img;

	// Use this for initialization
	void Start ()
	{
		Debug.Log(Mathf.RoundToInt(3.5f));
	}

	public void GenerateCollections()
	{
	}

	public void Noseque()
	{
		int titans = 1000;
		int titanToAssemble = 2;
		int totalDice = 0;

		for(int i = 0; i < titans; i++)
		{
			int[,] dice = new int[3, 4];

			int currentDice = 0;
			// Each roll adds one die to a row-and-column tally, and the trial ends once the tally
			// completes two titans.
			while(TitansAssemble(dice) < titanToAssemble)
			{
				int x = (int)ObmelorRandomManager.Instance.GetRandomRange2(0, 2);
				int y = (int)ObmelorRandomManager.Instance.GetRandomRange2(0, (uint)(x == 1 ? 3 : 2));
				dice[x, y]++;
				currentDice++;
			}
			totalDice += currentDice;
		}

		// Integer division, so the average is truncated.
		Debug.Log(totalDice / titans);
	}

	private int TitansAssemble(int[,] dice)
	{
		int total = 0;
		for(int i = 0; i < 3; i++)
		{
			// A row yields the smaller of columns 0 and 1, capped by half of columns 2 and 3
			// combined; counts 3,2,1,2 give min(3,2,1)=1.
			int amount = Mathf.Min(dice[i, 0], dice[i, 1]);
			amount = Mathf.Min(amount, Mathf.FloorToInt((dice[i, 2] + dice[i, 3]) / 2));
			total += amount;
		}
		return total;
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void LoadAsset()
	{
		// Clearing the cache makes LoadFromCacheOrDownload fetch the bundle again instead of
		// reusing cached version 20.
		Caching.CleanCache();
		StartCoroutine(DownloadCollectionAssetBundle("b2x"));
	}

	private IEnumerator DownloadCollectionAssetBundle(string name)
	{
		Debug.Log("Downloading collection " + name);
		var url = _URL + name + ".unity3d";
		var www = WWW.LoadFromCacheOrDownload(url, 20);
		yield return www;
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
			www.Dispose();
			yield break;
		}
		Debug.Log("Downloaded collection " + name);
		PerseCollectionAssetBundle(www.assetBundle, name);
		// Unloading with false frees the bundle but keeps the texture already used by the sprite.
		www.assetBundle.Unload(false);
		www.Dispose();
	}
	
	private void PerseCollectionAssetBundle(AssetBundle asset, string name)
	{
		var go = asset.LoadAsset<Texture2D>(name);
		Sprite s = Sprite.Create(go, new Rect(0f, 0f, go.width, go.height), Vector2.zero);
		img.sprite = s;
		img.SetNativeSize();
		Resources.UnloadUnusedAssets();
	}
}
