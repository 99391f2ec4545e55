/*
 * Applies a level's lighting when it starts. The ambient colour is always set. The fog colour and
 * distances, and the rain, sun-ray and particle objects whose flags are set, are applied only
 * while a MegaManagerBattle instance exists.
 */
using UnityEngine;

public class LevelAmbient : MonoBehaviour {
 
	public Color fogColor;
	public float fogStartDistance;
	public float fogEndDistance;
	public Color ambientColor;
	public bool useRain;
	public bool useSunRays;
	public GameObject sunRays;
	public GameObject rainParticles;
	public bool useParticles;
	public GameObject particles;
	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Init()
	{
		if (MegaManagerBattle.instance != null)
		{
			RenderSettings.fogColor = fogColor;
			RenderSettings.fogStartDistance = fogStartDistance;
			RenderSettings.fogEndDistance = fogEndDistance;
		}
        RenderSettings.ambientLight = ambientColor;
        // Outside battle nothing past the ambient colour is applied.
        if (MegaManagerBattle.instance == null)
            return;

		if (useRain)
		{
			rainParticles.SetActive(true);
		}

		if (useSunRays)
		{
			sunRays.SetActive(true);
		}

		if (useParticles)
		{
			particles.SetActive(true);
		}
	}
}
