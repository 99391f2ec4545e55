using UnityEngine;
using UnityEngine.UI;

// The card of the end screen that shows a skill the pilot has just learnt.
public class NewSkillEndScreen : MonoBehaviour
{
	public Image icon;
	public Text skillName;
	public Text description;

	public void Init(Sprite sprite, string name, string desc)
	{
		icon.sprite = sprite;
		skillName.text = name;
		description.text = desc;
	}
}
