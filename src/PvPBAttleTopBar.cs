using UnityEngine;
using UnityEngine.UI;

public class PvPBAttleTopBar : MonoBehaviour {

	/// <summary>
	/// The lbl name.
	/// </summary>
	public Text lblName;
	
	/// <summary>
	/// The trofi.
	/// </summary>
	public Text trofiezNum;

	/// <summary>
	/// The tits.
	/// </summary>
	public Text titsNum;

	/// <summary>
	/// The u.
	/// </summary>
	public Text uraNum;
	

	/// <summary>
	/// Inits the top bar.
	/// </summary>
	public void Init(string n,int trofiez,int t, int u){
		lblName.text = n;
		trofiezNum.text = trofiez.ToString();
		titsNum.text = t.ToString();
		uraNum.text = u.ToString();
	}

}
