/*
 * Keeps a panel of skill icons over a titan and destroys itself once the titan is gone. Each frame
 * it follows the titan's screen position, raised by a sixth of the screen height. The skills list
 * records which skills have icons here, so checkIfSkillAlreadyInPanel can test for one before
 * adding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillsPanelOverTitansControl : MonoBehaviour {
	public Transform target;
	RectTransform _myTransform;

	public List<Skill> skills = new List<Skill>();

	void Awake() {
		_myTransform = GetComponent<RectTransform>();
		// Starts each instance with an empty list, whatever was serialized into it.
		skills.Clear();
	}

	public void updatePosition() {
		if (_myTransform == null || target == null) {
			return;
		}

		_myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, Screen.height / 6f);
	}

	public bool checkIfSkillAlreadyInPanel(Skill skill) {
		return skills.Contains(skill);
	}

	/// <summary>
	/// Adds the skill without a duplicate check. The icon goes under a new "root" child of this
	/// panel, with unit scale and zero local position, and is placed at the root's origin.
	/// </summary>
	public void addSkillIcon(ref GameObject icon, Skill skill) {

		skills.Add(skill);

		GameObject go = new GameObject("root");

		RectTransform t = go.AddComponent<RectTransform>();
		t.SetParent(transform);
		t.localScale = Vector3.one;
		t.localPosition = Vector3.zero;

		icon.transform.SetParent(go.transform);
		icon.transform.localPosition = Vector3.zero;
	}

	public void removeSkill(Skill skill) {
		skills.Remove(skill);
	}

	void LateUpdate() {
		if (target == null) {
			Destroy(gameObject);
			return;
		}

		updatePosition();
	}
}
