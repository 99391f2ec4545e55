/*
 * Registers a door on grid layer 0 and shows its damage stages. Awake publishes it as
 * GridControl.instance.doorObject. Start adds it to ALL_DEFENSES unless it is immune and writes ID
 * 7 on its tile. Unless wonder is set, Start also writes 7 on the two side tiles and 778, owned by
 * the GridControl object, on the tiles two away. switchStep swaps stage meshes as health falls,
 * and the boss methods toggle immunity, shield and collider.
 */
using UnityEngine;

public class DoorsControl : MonoBehaviour {

	public MeshRenderer step01;
	public MeshRenderer step02;
	public MeshRenderer step03;
	public GameObject shield;
	public bool wonder;

	private StatsControl _myStatsControl;
	private bool _step02Switched;
	private bool _step03Switched;

	void OnDestroy()
	{
		step01 = null;
		step02 = null;
		step03 = null;
		shield = null;
		_myStatsControl = null;
	}

	void Awake()
	{
		GridControl.instance.doorObject = gameObject;
		_myStatsControl = GetComponent<StatsControl>();
	}

	// Use this for initialization
	void Start () 
	{
		if(!_myStatsControl.currentImmunity) { ObjectCreationManager.ALL_DEFENSES.Add(new BattleObject(gameObject)); }
		
		int x,z;
		x = Mathf.RoundToInt(transform.position.x);
		z = Mathf.RoundToInt(transform.position.z);
		GridControl.instance.gridIDs[0,x,z] = 7;
		GridControl.instance.gridGameObjects[0,x,z] = gameObject;
		
		if(!wonder){
			GridControl.instance.gridIDs[0,x-1,z] = 7;
			GridControl.instance.gridGameObjects[0,x-1,z] = gameObject;
			GridControl.instance.gridIDs[0,x+1,z] = 7;
			GridControl.instance.gridGameObjects[0,x+1,z] = gameObject;
			
			//left unwalkable
			GridControl.instance.gridIDs[0,x-2,z] = 778;
			GridControl.instance.gridGameObjects[0,x-2,z] = GridControl.instance.gameObject;
			
			//right unwalkable
			GridControl.instance.gridIDs[0,x+2,z] = 778;
			GridControl.instance.gridGameObjects[0,x+2,z] = GridControl.instance.gameObject;
		}
	}
	/// <summary>
	/// Each stage switches once. Above 33 and up to 66 shows step02, and 33 or below shows step03.
	/// Returns true only on the switching call. E.g. 50 then 45 gives true then false, and a drop
	/// from 80 straight to 20 skips step02.
	/// </summary>
	public bool switchStep(float percentage)
	{
		if(percentage <= 66f && percentage > 33f && !_step02Switched)
		{
			_step02Switched = true;
			SoundManager.instance.playSound(Sounds.SID_BIG_DOOR_BREAK01);
			step01.enabled = false;
			step02.enabled = true;
			step03.enabled = false;
			return true;
		}else if (percentage <= 33f && !_step03Switched)
		{
			_step03Switched = true;
			SoundManager.instance.playSound(Sounds.SID_BIG_DOOR_BREAK02);
			step01.enabled = false;
			step02.enabled = false;
			step03.enabled = true;
			return true;
		}

		return false;
	}

	public void InitForBoss()
	{
		shield.SetActive(true);
		_myStatsControl.currentImmunity = true;
        GetComponent<MoveAndSelectComponent>().myCollider.enabled = false;
	}

	public void EndBossImunity()
	{
		_myStatsControl.currentImmunity = false;
		// The shield fades over one second rather than being deactivated.
		iTween.FadeTo(shield, 0f, 1f);
		GetComponent<MoveAndSelectComponent>().myCollider.enabled = true;
		// Covers a door that was immune when Start ran and so was not registered there.
		ObjectCreationManager.ALL_DEFENSES.Add(new BattleObject(gameObject));
	}

	/// <summary>
	/// Clears only the tiles set to 7; the 778 tiles two away stay unwalkable.
	/// </summary>
	public void unregisterTheDoorForEndSequence()
	{
		int x,z;
		x = Mathf.RoundToInt(transform.position.x);
		z = Mathf.RoundToInt(transform.position.z);
		GridControl.instance.gridIDs[0,x,z] = 0;
		GridControl.instance.gridGameObjects[0,x,z] = null;
		
		if(!wonder)
		{
			GridControl.instance.gridIDs[0,x-1,z] = 0;
			GridControl.instance.gridGameObjects[0,x-1,z] = null;
			GridControl.instance.gridIDs[0,x+1,z] = 0;
			GridControl.instance.gridGameObjects[0,x+1,z] = null;
		}
	}
}
