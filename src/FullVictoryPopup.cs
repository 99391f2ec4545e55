/*
 * Closes the full-victory popup and also hides the popup manager's whole canvas.
 */
using UnityEngine;

public class FullVictoryPopup : MonoBehaviour {

	public FullVictoryPopup(){
	}

    void Hide()
    {
        this.gameObject.SetActive(false);
        PopupManager.Instance.canvas.gameObject.SetActive(false);
    }

    public void TodoPressed()
    {
       this.Hide();
    }
}
