/*
 * Shows a skill's remaining duration as a rounded whole number and destroys its own object once
 * the skill is gone or its countdown reaches zero. Outside the titans skill panel it also follows
 * a world target every late update.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillDurationControl: MonoBehaviour
{
    public bool titansSkillPanel = false;

    public Transform target;
    public Skill skill;

    public float addYFactor = -20f;

    RectTransform _myTransform;
    Text _myText;

    private void Awake(){
        _myTransform = GetComponent<RectTransform>();
        _myText = GetComponent<Text>();
    }

	void LateUpdate () {
        // destroy if target is no more there
        if (!titansSkillPanel && target == null)
        {
            Destroy(gameObject);
            return;
        }

        // The position is updated before the skill check, so a label can move once in the same
        // frame it is destroyed.
        if (!titansSkillPanel){
            updatePosition();
        }
        // destroy if target skill is deactivated
        if (skill == null || skill.countDuration <= 0f)
        {
            Destroy(gameObject);
            return;
        }

        _myText.text = Mathf.RoundToInt(skill.countDuration).ToString();
	}

    public void updatePosition()
    {
        if (!titansSkillPanel)
        {
            // The vertical offset is Screen.height / addYFactor; with the default -20 on a
            // 1080-pixel screen that gives -54.
            _myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, Screen.height / addYFactor);
        }
    }
}
