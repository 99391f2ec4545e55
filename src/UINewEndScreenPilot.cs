/*
 * Shows an owned pilot's photo on the end screen and turns on the one medal object that matches
 * the pilot's medal count, numbered from 1; Refresh assumes the pilot is a key in the player's
 * pilots.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINewEndScreenPilot : MonoBehaviour
{


    public Image img;
    public GameObject[] medals;
    [HideInInspector]
    public string pilot;

    public Text lblDamage;
    public Text lblDamagePlus;
    public Text lblSpeed;
    public Text lblSpeedPlus;
    public Text lblArmor;
    public Text lblArmorPlus;
    public Text lblRes;
    public Text lblResPlus;
    public Slider initialXp;
    public Slider addXp;
    public Text lblLevel;


   

	public void Init(string aPilot)
    {
        pilot = aPilot;
        img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(aPilot, true);
        Refresh();
	}
    public void Refresh()
    { 
        // No ownership check is made here, unlike in UINewAcademyPilot.Refresh, so the pilot
        // passed to Init must be one the player owns.
        PlayerPilot pp = PlayerManager.Instance.player.pilots[pilot];

        int i = 1;
        foreach (GameObject g in medals)
        {
            g.SetActive(pp.medals == i);
            i++;
        }
    }
}
