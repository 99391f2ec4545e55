/*
 * Measures the frame rate and lowers graphics quality one step at a time while it stays low,
 * saving the level in PlayerPrefs. Init must run first: it gathers the scene's MeshRenderers,
 * restores the saved level and only then lets Update measure. When IS_IPAD_LOW is set it also
 * removes the sunrays object and swaps heavy shaders, even when automatic quality is off.
 */
using UnityEngine;

public class OptimizationManager: MonoBehaviour{

	MeshRenderer[] _allMeshRenderers;

	int _detailsLevel = 4;

	/// <summary>
	/// The first check waits for about 2.5 seconds of readings; after that, checks come every 0.5
	/// seconds.
	/// </summary>
	float _countTimeToUpdate = 2.5f;

	public float updateInterval = 0.5f;
	public float fps;
	public float sumFps;
	public float avarageFps;

	public GameObject sunraysObject;

	public static float MINIMUM_FPS = 40;

	float accum; // FPS accumulated over the interval
	int frames; // Frames drawn over the interval
	float timeleft; // Left time for current interval
	int _tests;

	bool _initiated = false;

	public void Init(){
		
		if(GlobalVariables.Optimization.IS_IPAD_LOW){
			if(sunraysObject!=null){
				Destroy (sunraysObject);
			}
			
			_allMeshRenderers = FindObjectsOfType<MeshRenderer>();
			changeShaders();
		}

		if(!GlobalVariables.TURN_ON_AUTOMATED_QUALITY_SETTINGS){
			return;
		}

		_allMeshRenderers = FindObjectsOfType<MeshRenderer>();

		timeleft = updateInterval; 

		if(PlayerPrefs.HasKey("details")){
			detailsLevel = PlayerPrefs.GetInt("details");
		}
		_initiated = true;
	}

	public int detailsLevel{
		get{
			return _detailsLevel;
		}
		set{
			// Setting the current level again returns early, so nothing is saved and the panel is
			// not shown.
			if(_detailsLevel == value){
				return;
			}

			UIManager.instance.panelQualitySettings.SetActive(true);

			_detailsLevel = value;
			
			switch (_detailsLevel)
			{
			// Only levels 3 and 4 apply expensive changes, and levels 1 and 0 also swap shaders.
			// Values outside 0 to 4 match no case but are still stored and saved.
			case 4:
				QualitySettings.SetQualityLevel(_detailsLevel, true);
				break;
			case 3:
				QualitySettings.SetQualityLevel(_detailsLevel, true);
				break;
			case 2:
				QualitySettings.SetQualityLevel(_detailsLevel, false);
				break;
			case 1:
				QualitySettings.SetQualityLevel(_detailsLevel, false);
				changeShaders();
				break;
			case 0:
				QualitySettings.SetQualityLevel(_detailsLevel, false);
				changeShaders();
				break;
			}

			PlayerPrefs.SetInt("details", _detailsLevel);

			UIManager.instance.panelQualitySettings.SetActive(false);
		}

	}

	public void reset(){
		PlayerPrefs.DeleteKey("details");
	}

	/// <summary>
	/// Swaps four named shaders for the mobile diffuse shader on the main material and on every
	/// entry of materials. Renderers created after Init are not in the list, so they are not
	/// covered.
	/// </summary>
	private void changeShaders(){
		foreach(MeshRenderer mr in _allMeshRenderers){
			if(mr!=null){
				
				if(mr.material!=null){
					if(mr.material.shader.name=="Example/Rim"){
						mr.material.shader = EffectsManager.instance.mobileDiffuseShader;
					}else if(mr.material.shader.name=="Titans"){
						mr.material.shader = EffectsManager.instance.mobileDiffuseShader;
					}else if(mr.material.shader.name=="Bumped Specular"){
						mr.material.shader = EffectsManager.instance.mobileDiffuseShader;
					}else if(mr.material.shader.name=="DiffuseDefenses"){
						mr.material.shader = EffectsManager.instance.mobileDiffuseShader;
					}
				}
				
				if(mr.materials!=null && mr.materials.Length>0){
					foreach(Material mat in mr.materials){
						if(mat.shader.name=="Example/Rim"){
							mat.shader = EffectsManager.instance.mobileDiffuseShader;
						}else if(mat.shader.name=="Titans"){
							mat.shader = EffectsManager.instance.mobileDiffuseShader;
						}else if(mat.shader.name=="Bumped Specular"){
							mat.shader = EffectsManager.instance.mobileDiffuseShader;
						}else if(mat.shader.name=="DiffuseDefenses"){
							mat.shader = EffectsManager.instance.mobileDiffuseShader;
						}
					}
				}
				
			}
		}
	}

	public static OptimizationManager instance;

	void OnDestroy(){
		sunraysObject = null;

		CleanUpUtils.CleanUp(ref _allMeshRenderers);

		if (instance == this)
		{
			instance = null;
		}
	}

	void Awake(){
		instance = this;
	}

	void Update()
	{
		if(!_initiated){
			return;
		}
		if(Time.deltaTime <= 0f){
			return;
		}
		// Update delta-time
		timeleft -= Time.deltaTime;

		// Update accum times scale (as FPS is times scale for FPS) 
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		// Interval ended - start new interval 
		if( timeleft <= 0.0 ) 
		{ 
			// This is the mean per-frame rate scaled by timeScale. For example, 30 frames in 0.5 s
			// at normal speed gives about 60.
			fps = accum/frames;
			sumFps+=fps;
			_tests++;
			avarageFps = sumFps/_tests;

			// After 25 readings the running mean restarts, while avarageFps keeps its last value.
			// For example, readings of 50 and 30 average 40, which is at or below MINIMUM_FPS and
			// lowers the level.
			if(_tests>=25){
				sumFps = 0;
				_tests = 0;
			}


			timeleft = updateInterval; 
			accum = 0.0F; 
			frames = 0;
		} 

		if(detailsLevel>0){
			_countTimeToUpdate-=Time.deltaTime;
			if(_countTimeToUpdate<=0.0){
				
				_countTimeToUpdate = 0.5f;
				
				// The average is not cleared after a drop, so each check lowers one more step
				// while it stays at or below the minimum, down to 0.
				if(avarageFps <= MINIMUM_FPS){
					detailsLevel--;
				}
			}
		}
	}
}
