/*
 * Drives a skill icon in one of two modes. A defenses icon follows a world target and pulses
 * through chained iTween scales, up to 1.25 and back, destroying itself after the second pulse. A
 * panel icon stays where it is and destroys its parent object when the skill ends, its pilot is
 * gone, or the pilot's battle component is an invisible non-attacker.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillIconControl: MonoBehaviour
{	
    public Transform target;
    public Image mySkillImage;

    public bool defensesIcon;
    public Skill skill;

    public TitansPilotComponent titanPilotComponent;

    public UISkillDurationControl mySkillDurationControl;
    int _countPoping;
    RectTransform _myTransform;

    private void Awake(){
        _myTransform = GetComponent<RectTransform>();
    }

    private void Start()
    {
        if (defensesIcon)
        {
            // iTween invokes the oncomplete method by name on this object, so finishScaleUp and
            // finishScaleDown call each other in a loop.
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", .15f, "oncomplete", "finishScaleUp"));        
        }
    }

    void finishScaleUp()
    {
        if (defensesIcon) {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", .15f, "oncomplete", "finishScaleDown"));
        }
    }

    void finishScaleDown()
    {
        if (defensesIcon)
        {
            _countPoping++;
            // The counter rises once per completed up-and-down pulse, so exactly two pulses play
            // before destruction.
            if (_countPoping >= 2)
            {
                Destroy(gameObject);
                return;
            }
        }
        if (defensesIcon)
        {
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "time", .15f, "oncomplete", "finishScaleUp"));
        }
    }

    public void updatePosition()
    {
        if (defensesIcon)
        {
            _myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, defensesIcon ? Screen.height / 20f : Screen.height / 6f);
        }
    }

    void LateUpdate()
    {
        if (defensesIcon && target == null)
        {
            Destroy(gameObject);
            return;
        }
        
        // destroy if target skill is deactivated
        if (!defensesIcon && (skill.myTitanPilotComponent == null || skill.countDuration <= 0f))
        {
            // The skill is removed from the panel before the parent is destroyed, so the panel
            // stops listing it.
            titanPilotComponent.panelSkillsOverTitanControl.removeSkill(skill);
            Destroy(transform.parent.gameObject);
            return;
        }

        // This check runs in both modes and does not return, so updatePosition below still runs on
        // the same frame.
        if (titanPilotComponent != null && titanPilotComponent.myBattleComponent != null && !titanPilotComponent.myBattleComponent.attacker && titanPilotComponent.myBattleComponent.invisible)
        {
            Destroy(transform.parent.gameObject);
        }

        if (defensesIcon)
        {
            updatePosition();
        }

    }

}
