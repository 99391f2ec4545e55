/*
 * Sets up the alliance wars entry button in a locked state. Init makes both buttons
 * non-interactable, shows the lock with its localized text, hides the progress widgets and gives
 * every listed graphic the shared disabled material.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonGoToAllianceWars : MonoBehaviour
{
	public Image[] onOffGraphics;

	public Slider progressBar;
	public Text lblProgressDesc;
	public Text lblProgress;

	public Button btnGo;
	public Button btnGoTodo;

	public GameObject lockObj;
	public Text lblLock;

	void OnDestroy()
	{

		lockObj = null;
		lblLock = null;
		progressBar = null;
		lblProgressDesc = null;
		lblProgress = null;
		CleanUpUtils.CleanUp(ref btnGo);
		CleanUpUtils.CleanUp(ref onOffGraphics);

	}

	public void Init()
	{
		bool enabled = false;

		btnGo.interactable = btnGoTodo.interactable = enabled;
		lockObj.SetActive(true);

		lblLock.text = LocalizationManager.Instance.GetText("tid_alliance_wars_locked");

		progressBar.gameObject.SetActive(false);
		lblProgressDesc.gameObject.SetActive(false);

		foreach (Image img in onOffGraphics)
		{
			img.material = SharedImagesManagerEx.Instance.disabledUI;
		}
	}

}
