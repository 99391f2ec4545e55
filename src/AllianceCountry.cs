/*
 * Draws one alliance's territory tile on the alliance war map. Init fills in the name, level, flag
 * and flag count from a JSON object, then picks one of two visual stages. Stage one shows the
 * first border and the attack button, and fills the ground with the home color only for the
 * player's own territory. Stage two shows the second border, hides the attack button, and colors
 * the ground and border from wonder ownership and a status string. Colors and the wonder owner id
 * come from the AllianceWarMapManager given to Init, so Init must run before AttackPressed, which
 * hands the stored JSON back to that controller.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AllianceCountry : MonoBehaviour 
{
	[Header("Images")]
	public Image border01;
	public Image border02;
	public Image ground;
	public Sprite flagNormal;
	public Sprite flagYellow;

	[Header("Faction Info")]
	public FlagConstructor flag;
	public Image flagImage;
	public Text lblName;
	public Text lblFlags;
	public Text lblLevel;

	[Header("General")]
	public Text lblFlagsAddingInfo;
	public Button btnAttack;

	/// <summary>
	/// JSON given to Init; InitStage02 reads its "alliance" id again, and AttackPressed passes it
	/// back to the controller.
	/// </summary>
	private JSONClass data;
	private AllianceWarMapManager controller;
	/// <summary>
	/// True for the player's own territory; it selects the home color when the tile is not the
	/// wonder owner.
	/// </summary>
	private bool mine;

	/// <summary>
	/// Images and the button go through CleanUpUtils.CleanUp by reference; the other references are
	/// just set to null.
	/// </summary>
	void OnDestroy()
	{
		this.flagNormal = null;
		this.flagYellow = null;
		this.flag = null;
		this.lblName = null;
		this.lblFlags = null;
		this.lblLevel = null;
		this.lblFlagsAddingInfo = null;
		this.data = null;
		this.controller = null;
		CleanUpUtils.CleanUp(ref this.border01);
		CleanUpUtils.CleanUp(ref this.border02);
		CleanUpUtils.CleanUp(ref this.ground);
		CleanUpUtils.CleanUp(ref this.flagImage);
		CleanUpUtils.CleanUp(ref this.btnAttack);
	}

	public void Init(bool stage01, JSONClass aData, AllianceWarMapManager aController, bool aMine, string status="")
	{
		this.data = aData;
		this.controller = aController;
		this.mine = aMine;

		this.lblName.text = data["name"].Value;
		this.lblLevel.text = data["level"].Value;
		this.flag.Init(new FlagAlliance(data["flag"].Value));
		// The flag count goes through AsInt before display, while name and level are shown as raw
		// strings.
		this.lblFlags.text = data["flags"].AsInt.ToString();
		// Hidden by default; only InitStage02 turns it on, and only for the wonder owner.
		this.lblFlagsAddingInfo.gameObject.SetActive(false);
		
		if(stage01)
		{
			InitStage01();
		}
		else 
		{
			InitStage02(status);
		}

	}
	
	private void InitStage01()
	{
		if(!mine) //territorio enemigo
		{
			this.ground.gameObject.SetActive(false);
		}
		else //territorio propio
		{
			this.ground.gameObject.SetActive(true);
			ground.color = this.controller.homeColor; 
		}
		
		this.border01.gameObject.SetActive(true);
		this.border02.gameObject.SetActive(false);

		// The attack button is optional, so tiles without one skip this step.
		if(btnAttack != null)
		{
			this.btnAttack.gameObject.SetActive(true);
		}
		
	}

	private void InitStage02(string status)
	{
		// If this tile's alliance id equals the controller's wonderOwner, the label shows the
		// localized text with allianceData.flagsPerMinute formatted into it.
		if(this.data["alliance"].AsInt == this.controller.wonderOwner) //es el dueño de la maravilla
		{
			this.lblFlagsAddingInfo.gameObject.SetActive(true);
			this.lblFlagsAddingInfo.text = string.Format(LocalizationManager.Instance.GetText("tid_adding_NUM_flags"), GameDataManager.Instance.allianceData.flagsPerMinute);
		}
		else //o no lo es
		{
			this.lblFlagsAddingInfo.gameObject.SetActive(false);
		}
		
		// An empty status means the default coloring, "attack" and "edit" use their own colors,
		// and any other value leaves the ground and border02 colors as they were.
		if(status == string.Empty) //state 2
		{
			// Wonder ownership is checked before mine, so even the player's own tile gets
			// ownerColor rather than homeColor when it holds the wonder.
			if(this.data["alliance"].AsInt == this.controller.wonderOwner) //this is not your territory but owns the marvel
			{
				this.ground.gameObject.SetActive(true);
				this.ground.color = this.controller.ownerColor;
				this.border02.color = this.controller.ownerColor;
			}
			else if(!mine) //nadie posee el mapa y no eres tu el dueño oficial
			{
				this.ground.gameObject.SetActive(false);
				this.border02.color = Color.white;
				this.ground.gameObject.SetActive(false);
			}
			else //es tuyo no hay nadie en el mapa y ni se atacan los dos
			{
				this.ground.gameObject.SetActive(true);
				this.ground.color = this.controller.homeColor;
				this.border02.color = Color.white;
			}
		}
		else if(status == "attack")//state 3
		{
			this.ground.gameObject.SetActive(true);
			this.ground.color = this.controller.attackingColor;
			
			this.border02.color = this.controller.attackingColor;
		}
		else if(status == "edit")//state 4
		{
			this.ground.gameObject.SetActive(true);
			this.ground.color = this.controller.reparingColor; 
			
			this.border02.color = this.controller.reparingColor; 
		}
		
		// Stage two always shows border02 instead of border01, whatever the status.
		this.border01.gameObject.SetActive(false);
		this.border02.gameObject.SetActive(true);

		if(btnAttack != null)
		{
			this.btnAttack.gameObject.SetActive(false);
		}
		
	}

	public void AttackPressed()
	{
		this.controller.AttackPressed(this.data);
	}
}
