/*
 * Scripts a fixed tutorial battle with up to three titans, which are identified only by their
 * enumeration order in ObjectCreationManager.ALL_TITANS_ON_GRID; a fourth or later titan matches
 * no case and is left alone. Init places the titans on set grid cells with damage blocked, plays
 * the defense animations and hands control to TutorialManager.StartBattleTutorial. StartSequance
 * then runs a coroutine that, on fixed waits, moves titans and fires skills by type, ending with a
 * charge at the door and a 9999999 hit on titans 1 and 2. Before each skill it writes the shared
 * static selection fields that SkillsManager and MoveAndSelectComponent read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Battle0Controller : MonoBehaviour
{

	/// <summary>
	/// Set in Awake, so it points at the most recently awakened controller in the scene.
	/// </summary>
	public static Battle0Controller instance;

	public Battle0Controller()
	{
	
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Index in the titan loop picks a fixed cell and armor value. For example, titan 0 goes to
	/// (16, 100) with armor 3, and titan 2 goes to (18, 98) with armor 95 and becomes the camera
	/// target. blockDamage is set on all three, so none of them can be hurt until Sequance clears
	/// it.
	/// </summary>
	public void Init()
	{
		TutorialManager.instance.panscan.SetActive(true);
		UIManager.instance.skillsPanelTitans.SetActive(false);
		UIManager.instance.panelTitans.SetActive(false);
		TitanSelectButtonsManager.instance.firstTitanDeployed = true;
		//towers no animation
		foreach(BattleObject t in ObjectCreationManager.ALL_DEFENSES)
		{
			if(t == null || t.obj == null)
				continue;
			
			int index = t.objectId.myID;
			// Defenses whose objectId.myID is 7 are skipped and get no animation call.
			if(index == 7)
				continue;
			
			if(t.obj.GetComponent<DefensesAnimationControl>() != null)
				t.obj.GetComponent<DefensesAnimationControl>().playAnimation(0);
		}
		//titans deploy
		int index_2 = 0;
		foreach(BattleObject t in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			// Rotation is reset before placement so that setLookAtForTitans starts from a known
			// heading.
			t.transform.rotation = Quaternion.Euler(0, 0, 0);
			switch(index_2)
			{
				case 0:
				{
					int x = 16;
					int z = 100;
					t.transform.position = new Vector3(x, 0, z);
					t.statsControl.blockDamage = true;
					t.statsControl.SetArmor(3f);
					// The grid cell registered here must match the transform position just set,
					// because Sequance later reads that position back as the start of each move.
					GridControl.instance.registerMeOnGrid(t.objectId.myID, t.obj, x, z, false, null);
					t.moveAndSelectComponent.setLookAtForTitans();
				}
				break;
				
				case 1:
				{
					int x = 14;
					int z = 100;
					t.statsControl.blockDamage = true;
					t.statsControl.SetArmor(50f);
					t.transform.position = new Vector3(x, 0, z);
					GridControl.instance.registerMeOnGrid(t.objectId.myID, t.obj, x, z, false, null);
					t.moveAndSelectComponent.setLookAtForTitans();
				}
				break;
				
				case 2:
				{
					int x = 18;
					int z = 98;
					t.statsControl.blockDamage = true;
					t.statsControl.SetArmor(95f);
					t.transform.position = new Vector3(x, 0, z);
					GridControl.instance.registerMeOnGrid(t.objectId.myID, t.obj, x, z, false, null);
					t.moveAndSelectComponent.setLookAtForTitans();
					CameraControl.instance.setNewTarget(t.transform);
				}
				break;
			
			
			}
			index_2++;
		}

		TutorialManager.instance.StartBattleTutorial();

	}


	/// <summary>
	/// Sets blockDamage to true on each of the first three titans in enumeration order, with the
	/// same effect Init has on that flag.
	/// </summary>
	public void RemoveImmunity()
	{
		int index_2 = 0;
		foreach(BattleObject t in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
				{
					BattleObject titan = t;
					titan.statsControl.blockDamage = true;
				}
				break;
				
				case 1:
				{
					BattleObject titan = t;
					titan.statsControl.blockDamage = true;
				}
				break;
				
				case 2:
				{
					BattleObject titan = t;
					titan.statsControl.blockDamage = true;
				}
				break;
				
				
			}
			index_2++;
		}
	}

	public void StartSequance()
	{
		StartCoroutine(Sequance());
	}

	/// <summary>
	/// Waits scale with Time.timeScale. The cumulative start times are 1, 3.2, 10, 13.5, 14.7, 16.9
	/// and 22.9 seconds after the call. Each wave re-enumerates ALL_TITANS_ON_GRID, so titan
	/// numbering stays stable only if that collection's order does not change between waves.
	/// </summary>
	private IEnumerator Sequance ()
	{
		yield return new WaitForSeconds(1f);
		//titans move

		int index_2 = 0;
		foreach(BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
				{
					titan.battleComponent.blockAutoAttack = false;
					titan.moveAndSelectComponent.OnMouseUp();
					int x = 18;
					int z = 104;
					// The start cell is the current position rounded to whole cells. For titan 0
					// placed at (16, 100) by Init, this moves it from [16, 100] to [18, 104].
					titan.moveAndSelectComponent.initMove(new int[]{Mathf.RoundToInt(titan.transform.position.x),Mathf.RoundToInt(titan.transform.position.z)}, new int[]{x, z}, false, null, null, false, null);
				}
				break;
				
				case 1:
				{
					titan.battleComponent.blockAutoAttack = false;
					titan.moveAndSelectComponent.OnMouseUp();
					int x = 17;
					int z = 106;
					titan.moveAndSelectComponent.initMove(new int[]{Mathf.RoundToInt(titan.transform.position.x),Mathf.RoundToInt(titan.transform.position.z)}, new int[]{x, z}, false, null, null, false, null);
				}
				break;
				
				case 2:
				{
					titan.battleComponent.blockAutoAttack = false;
					titan.moveAndSelectComponent.OnMouseUp();
					int x = 19;
					int z = 102;
					titan.moveAndSelectComponent.initMove(new int[]{Mathf.RoundToInt(titan.transform.position.x),Mathf.RoundToInt(titan.transform.position.z)}, new int[]{x, z}, false, null, null, false, null);
				}
				break;
				
				
			}
			
			index_2++;
		}

		yield return new WaitForSeconds(2.2f);
		index_2 = 0;
		foreach(BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
					
				break;
				
				case 1:

				break;

				case 2:
				{
					Skill _Skill = null;
					// The loop keeps the last skill whose type matches, so duplicates resolve to
					// the final one. If the pilot has no skill of that type, _Skill stays null and
					// is still passed on.
					foreach(Skill skill in titan.titansPilotComponent.myPilot.skills)
					{
						if(skill.type == 23) {_Skill = skill;}
					}
					
					// SELECTED_OBJECT and CURRNET_BATTLE_COMPONENT_FOR_SKILL are static, so they
					// are overwritten per skill. They must be set before the apply call that
					// follows, which targets tile (20, 104).
					MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(titan.obj);
					titan.titansPilotComponent.executeSkill(_Skill);
					titan.battleComponent.currentSkill = _Skill;
					SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = titan.battleComponent;
					SkillsManager.instance.applyVibrationSkillToThisTile(20, 104);
				}
				break;
				
				
			}
			
			index_2++;
		}

		yield return new WaitForSeconds(6.8f);
	
		index_2 = 0;
		foreach(BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
					{
						titan.battleComponent.blockAutoAttack = false;
						int x = 18;
						int z = 112;
						titan.moveAndSelectComponent.initMove(new int[]{Mathf.RoundToInt(titan.transform.position.x),Mathf.RoundToInt(titan.transform.position.z)}, new int[]{x, z}, false, null, null, false, null);
					}
				break;
				
				case 1:
					{
						titan.battleComponent.blockAutoAttack = false;
						int x = 14;
						int z = 112;
						titan.moveAndSelectComponent.initMove(new int[]{Mathf.RoundToInt(titan.transform.position.x),Mathf.RoundToInt(titan.transform.position.z)}, new int[]{x, z}, false, null, null, false, null);
					}
				break;
				
				case 2:
				{
					titan.battleComponent.blockAutoAttack = false;
					titan.moveAndSelectComponent.OnMouseUp();
					int x = 16;
					int z = 113;
					titan.moveAndSelectComponent.initMove(new int[]{Mathf.RoundToInt(titan.transform.position.x),Mathf.RoundToInt(titan.transform.position.z)}, new int[]{x, z}, false, null, null, false, null);
				}
				break;
				
				
			}
			
			index_2++;
		}


		yield return new WaitForSeconds(3.5f);
		
		index_2 = 0;
		foreach(BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
					{
						Skill _Skill = null;
						foreach(Skill skill in titan.titansPilotComponent.myPilot.skills)
						{
							if(skill.type == 2) {_Skill = skill;}
						}
						
						MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(titan.obj);
						titan.titansPilotComponent.executeSkill(_Skill);
						titan.battleComponent.currentSkill = _Skill;
						SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = titan.battleComponent;
					}
				break;
				
				case 1:
					{
						Skill _Skill = null;
						foreach(Skill skill in titan.titansPilotComponent.myPilot.skills)
						{
							if(skill.type == 4) {_Skill = skill;}
						}
						
						MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(titan.obj);
						titan.titansPilotComponent.executeSkill(_Skill);
						titan.battleComponent.currentSkill = _Skill;
						SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = titan.battleComponent;
						// Titan 1's missile rain is aimed at tile (13, 115), while titans 0 and 2
						// in this wave get no tile call.
						SkillsManager.instance.applyMissileRainSkillToThisTile(13, 115);
					}
				break;
				
				case 2:
				{
					Skill _Skill = null;
					foreach(Skill skill in titan.titansPilotComponent.myPilot.skills)
					{
						if(skill.type == 11) {_Skill = skill;}
					}
					
					MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(titan.obj);
					titan.titansPilotComponent.executeSkill(_Skill);
					titan.battleComponent.currentSkill = _Skill;
					SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = titan.battleComponent;
				}
				break;
				
				
			}
			
			index_2++;
		}

		yield return new WaitForSeconds(1.2f);
		
		index_2 = 0;
		foreach(BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
				{
					titan.battleComponent.blockAutoAttack = false;
					int x = 19;
					int z = 113;
					titan.moveAndSelectComponent.initMove(new int[]{Mathf.RoundToInt(titan.transform.position.x),Mathf.RoundToInt(titan.transform.position.z)}, new int[]{x, z}, false, null, null, false, null);
				}
				break;
				
				case 1:
				{
				
				}
				break;
				
				case 2:
					{
					
					}
				break;
				
				
			}
			
			index_2++;
		}
		
		yield return new WaitForSeconds(2.2f);
		
		index_2 = 0;
		foreach(BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
					{
						Skill _Skill = null;
						foreach(Skill skill in titan.titansPilotComponent.myPilot.skills)
						{
							if(skill.type == 24) {_Skill = skill;}
						}
						
						MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(titan.obj);
						titan.titansPilotComponent.executeSkill(_Skill);
						titan.battleComponent.currentSkill = _Skill;
						SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = titan.battleComponent;
						// Titan 0's type 24 skill is aimed at tile (20, 115). Titans 1 and 2 do
						// nothing in this wave.
						SkillsManager.instance.applyTrumbleSkillToThisTile(20, 115);
				}
				break;
				
				case 1:
				{
					
				}
				break;
				
				case 2:
					{
					
					}
				break;
				
				
			}
			index_2++;
		}
		
		yield return new WaitForSeconds(6f);
		
		index_2 = 0;
		foreach(BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
		{
			switch(index_2)
			{
				case 0:
					{
				
						Skill _Skill = null;
						foreach(Skill skill in titan.titansPilotComponent.myPilot.skills)
						{
							if(skill.type == 3) {_Skill = skill;}
						}
						
						MoveAndSelectComponent.SELECTED_OBJECT = new SelectedTitan(titan.obj);
						titan.titansPilotComponent.executeSkill(_Skill);
						titan.battleComponent.currentSkill = _Skill;
						SkillsManager.CURRNET_BATTLE_COMPONENT_FOR_SKILL = titan.battleComponent;
						// The charge target is set on the battle component before SkillsManager
						// applies the charge to the same door object.
						titan.battleComponent.externalySetTheTargetForChargeSkill(GridControl.instance.doorObject);
						SkillsManager.instance.applyChargeSkillToThisObject(GridControl.instance.doorObject);
					}
				break;
				
				case 1:
				{
					// blockDamage is cleared first, because otherwise the damage call below would
					// be blocked for these titans.
					titan.statsControl.blockDamage = false;
					titan.statsControl.PerformDamage(9999999, true, titan.obj, false, false, false);
				}
				break;
				
				case 2:
				{
					titan.statsControl.blockDamage = false;
					titan.statsControl.PerformDamage(9999999, true, titan.obj, false, false, false);
					
				}
				break;
				
				
			}
			index_2++;
		}
	
	}

	
}
