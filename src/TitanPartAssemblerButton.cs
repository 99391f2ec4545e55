using UnityEngine;

public class TitanPartAssemblerButton : MonoBehaviour {

	public PlayerTitanPart ptp;

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Init the instance with a part or with null
	/// </summary>
	/// <param name="aPtp"></param>
	/// <param name="onlyOne"></param>
	public void Init(PlayerTitanPart aPtp, bool onlyOne)
	{
		ptp = aPtp;
		// Only one is blocked
		GetComponent<UnityEngine.UI.Button>().enabled = aPtp != null ? false : onlyOne;
		( transform.GetChild(0) ).GetComponent<UnityEngine.UI.Text>().text = !onlyOne ? "Slide" : "Forge";
		transform.GetChild(0).gameObject.SetActive(aPtp == null);
	}

	public void Pressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		if(ptp == null)
		{
			
			MainMenuController.Instance.FromAssemblerToForge();
		}
	}
}
