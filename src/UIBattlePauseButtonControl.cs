/*
 * Pauses and resumes the battle. OnClick applies tactical-mode and UI checks, while startStopPause
 * sets the state directly for other buttons. Either way onPause or onPlay then carries out the
 * switch. onPause freezes Time.timeScale, swaps the button to the play sprites, shows the pause
 * frame and silences audio. onPlay clears skill inits, runs queued task actions, restores time
 * scale and sprites, hides the pause UI and resumes audio. Awake registers the static instance and
 * decides once whether the glow effect may show.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIBattlePauseButtonControl : MonoBehaviour {

	// Static, inited only once. 
	public static uint PAUSE_ID ;
	/// <summary>
	/// Fixed in Awake. onPlay restores the glow to this value, while onPause always hides it.
	/// </summary>
	private bool _showGlow;
	public Sprite pauseIdleIcon;
	public Sprite pauseIdleOnPress;
	
	public Sprite playIdleIcon;
	public Sprite playIdleOnPress;
	
	public GameObject text;
	public GameObject PauseGlowFx;
	
	private Button _myButton;
	private Image _myImage;
	private Vector3 _initialScale;

	public static UIBattlePauseButtonControl instance;
	
	private void OnDestroy() {
		pauseIdleIcon = null;
		pauseIdleOnPress = null;
		playIdleIcon = null;
		playIdleOnPress = null;
		text = null;
		PauseGlowFx = null;	
		CleanUpUtils.CleanUp(ref _myButton);
		CleanUpUtils.CleanUp(ref _myImage);
		// Cleared only when it still points to this object, so destroying an older copy does not
		// drop a newer registration.
		if (instance==this) {
			instance = null;
		}	
	}	
	
	void Awake () {
		instance = this;
		_myButton = GetComponent<Button>();
		_myImage = GetComponent<Image>();
		_initialScale = transform.localScale;
		var _pveMapTutorialId = GameDataManager.Instance.tutorialConsts["pve_map_glow"].AsInt;
		// The glow shows when the current ruin level is the tutorial map id, or when the player's
		// normal PVE maps contain that id.
		_showGlow = ((GlobalVariables.ruinLevelGenerationData != null && GlobalVariables.ruinLevelGenerationData.levelId == _pveMapTutorialId) || 
                     PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(_pveMapTutorialId));
		PauseGlowFx.SetActive(_showGlow);
	}
	
	/// <summary>
	/// Skips the tactical-move checks, click sounds and scale tween that OnClick adds.
	/// </summary>
	public void startStopPause(bool isOn) {
		GlobalVariables.PAUSE = isOn;	
		if(GlobalVariables.PAUSE) {
			onPause();
		} else {
			onPlay();
		}
	}


	private void onPause() {
		PAUSE_ID++;
		text.SetActive(false);	
		// At time scale 0 scaled-time updates stop. The button's pop tween still runs because it
		// sets ignoretimescale.
		Time.timeScale = 0f;
		_myImage.sprite = playIdleIcon;
		
		PauseGlowFx.SetActive(false);
	
		// A fresh SpriteState carries only the pressed sprite, so any other state sprites on the
		// button are reset to empty.
		SpriteState newSpriteState = new SpriteState();
        newSpriteState.pressedSprite = playIdleOnPress;
        _myButton.spriteState = newSpriteState;
        
        UIManager.instance.panelPauseFrame.SetActive(true);
        
        PlayModeUIControl.instance.SilienceCountDownAudio();
        SoundManager.instance.PauseMusic();
	}

	private void onPlay() {
        SkillsManager.instance.clearAllSkillsInits();

		if((GlobalVariables.CURRENT_BATTLE_MODE == 2) || (GlobalVariables.CURRENT_BATTLE_MODE == 4) || (GlobalVariables.CURRENT_BATTLE_MODE == 5)) {	
			TaskManager.instance.cleanMarkers();
		}

		text.SetActive(true);

        // If executing actions throws, the error is logged and every titan on the grid has its
        // queued actions removed, so resuming still completes.
        try {
            TaskManager.instance.executeActions();
        }
        catch(Exception e) {
            Debug.LogError(e.Message);

            foreach(BattleObject bo in ObjectCreationManager.ALL_TITANS_ON_GRID) {
                if(bo != null && bo.obj != null)
                    TaskManager.instance.removeActionsForThisTitan(bo.obj);
            }
        }
		
		Time.timeScale = 1f;
		
		_myImage.sprite = pauseIdleIcon;
		PauseGlowFx.SetActive(_showGlow);
		
		SpriteState newSpriteState = new SpriteState();
        newSpriteState.pressedSprite = pauseIdleOnPress;
        _myButton.spriteState = newSpriteState;
		
		TitanSelectButtonsManager.instance.DestroyPhaotoms();
		
		UIManager.instance.hideShowPausePopup(false);
		UIManager.instance.panelPauseFrame.SetActive(false);

        PlayModeUIControl.instance.BringBackCountDownAudio();
        SoundManager.instance.PlayAgainMusic();
	}
	
	public void OnClick() {
		
		if(!GlobalVariables.IN_PLAY_MODE) {
			return;
		}

		if(GlobalVariables.GAME_FINISHED){
			return;
		}
		
		if(InfoBattlePanelManager.INFO_POPUP_ON) {
			return;
		}

		// In tactical mode a pause is free, but it needs at least one move left. Resuming spends a
		// move, and cannot happen at zero moves. With 2 moves: pause keeps 2, resume leaves 1.
		if(MegaManagerBattle.instance.tacticalMode) {
			if(GlobalVariables.PAUSE && MegaManagerBattle.instance.tactiaclMoves > 0){
				MegaManagerBattle.instance.tactiaclMoves --;
				PlayModeUIControl.instance.SetMovesText();
			} else {
				if(GlobalVariables.PAUSE)
					return;

				if(!GlobalVariables.PAUSE && MegaManagerBattle.instance.tactiaclMoves == 0){
					return;
				}
			}
		}
		
		GlobalVariables.PAUSE = !GlobalVariables.PAUSE;
		// Marks the grid to ignore its next tap.
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		
		if(GlobalVariables.PAUSE) {
			GlobalVariables.TACTICAL_PAUSE_USED = true;
			SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
			onPause();
		} else {			
			SoundManager.instance.PlayClick(ButtonClicks.BACK);
			onPlay();
		}
		
		// UI feedback
		iTween.Stop(gameObject);
		// The pop restarts from the initial scale each click, growing from 1.3x back to normal. A
		// new tween starts only when no iTween component remains.
		transform.localScale = _initialScale;
		if(gameObject.GetComponent<iTween>() == null)
			iTween.ScaleFrom(gameObject, iTween.Hash("scale", transform.localScale*1.3f, "time", .5f, "easetype", iTween.EaseType.easeOutElastic, 
		                                             "ignoretimescale", true));
	}
}
