/*
 * Fills one titan's row on the auto-battle result screen. It shows the pilot photo, animates the
 * pilot's XP gain on the sliders, and shows a new-skill panel if the pilot unlocked a skill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AutoBattleResultTitan : MonoBehaviour
{
    public Text lblXp;
    public Text lblLevel;

    public Slider initialSlider;
    public Slider addXpSlider;

    public GameObject lvlUpObj;
    public GameObject newSkillObj;

    public Image imgPilot;
    public Image imgMedal;

    public GameObject lblMax;


    public void Init(Titan t, int xp)
    {
        // Both highlights start hidden, so a reused row does not keep the previous titan's state.
        newSkillObj.SetActive(false);
        lvlUpObj.SetActive(false);

        imgPilot.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(t.pilot.name, true);
        // Applies xp to the pilot and drives the sliders, labels, medal and level-up object.
        // lblMax is passed as the only element of the array.
        Utils.ManagePilotXP(t.pilot, xp, true, initialSlider, addXpSlider, lblXp, lblLevel, new GameObject[] { lblMax }, imgMedal, lvlUpObj, 1);

        //check skills
        string newSkill = t.pilot.CheckSkillsToLevelUp();
        // An empty string means no skill was unlocked, and the panel stays hidden.
        if (newSkill != String.Empty)
        {
            newSkillObj.SetActive(true);
            // The panel scales in from zero with an elastic ease and ignores time scale, so it
            // animates even when the game is paused.
            iTween.ScaleFrom(this.newSkillObj.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.7f, "easetype", iTween.EaseType.easeOutElastic, "ignoretimescale", true));
            this.newSkillObj.transform.Find("SkillMask").Find("SkillImage").GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetSkillIcon(newSkill);
            // Localization keys follow tid_skill_<id>_name and tid_skill_<id>_desc.
            this.newSkillObj.transform.Find("name").GetComponent<Text>().text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_name", newSkill));
            this.newSkillObj.transform.Find("description").GetComponent<Text>().text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc", newSkill));
        }

    }
}
