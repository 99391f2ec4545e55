/*
 * Sets the attached Text or TextMesh to the localized string for localization_id on Start. A
 * TextMesh object is hidden instead while a tutorial is active. SetNewTid swaps the id and reruns
 * Start.
 */
using UnityEngine;

using UnityEngine.UI;

public class UILocalization : MonoBehaviour
{
	[SerializeField] public bool isTextMesh;
	[SerializeField] public string localization_id;

	public void Start()
	{
		if (isTextMesh)
		{
			if (!TutorialManager.instance.active)
				GetComponent<TextMesh>().text = LocalizationManager.Instance.GetText(localization_id);
			else
				gameObject.SetActive(false);
		}
		else
			GetComponent<Text>().text = LocalizationManager.Instance.GetText(localization_id);
	}

	public void SetNewTid(string tid)
	{
		localization_id = tid;

		Start();
	}
}
