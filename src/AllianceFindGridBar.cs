/*
 * One row of the alliance search list: either a category header or an alliance entry filled from
 * server JSON, whose button forwards that JSON to the owning AllianceFindPanel as a join or an
 * application.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AllianceFindGridBar : MonoBehaviour
{
	public GameObject all;

	public Text lblCategory;

	public Text lblName;

	public Text lblLevel;

	public Text lblMembers;

	public Text lblFlags;

	public Text lblJoinOrApply;

	public Text lblLanguage;

	public Button btbJoinOrApply;

	public FlagConstructor flag;

	/// <summary>
	/// Read from the entry's "open" value; decides both the button label and which panel method the
	/// button calls.
	/// </summary>
	private bool join;

	private AllianceFindPanel controller;

	private JSONClass data;

	private void OnDestroy()
	{
		controller = null;
		data = null;
		flag = null;
		all = null;
		lblCategory = null;
		lblName = null;
		lblLevel = null;
		lblMembers = null;
		lblFlags = null;
		lblJoinOrApply = null;
		lblLanguage = null;
		CleanUpUtils.CleanUp(ref btbJoinOrApply);
	}

	/// <summary>
	/// A non-empty tidCategory turns the row into a header showing that localized text; json is
	/// then not read, so it may be null.
	/// </summary>
	public void Init(JSONClass json, AllianceFindPanel aController, string tidCategory = "")
	{
		data = json;
		controller = aController;
		if (tidCategory != string.Empty)
		{
			all.SetActive(false);
			lblCategory.gameObject.SetActive(true);
			lblCategory.text = LocalizationManager.Instance.GetText(tidCategory);
		}
		else
		{
			all.SetActive(true);
			lblCategory.gameObject.SetActive(false);
			Debug.Log(json);
			lblName.text = json["name"].Value;
			lblLevel.text = json["level"].Value;
			lblMembers.text = json["members"].Value;
			flag.Init(new FlagAlliance(json["flag"].Value));
			// The "power" value, read as an int, is what this label shows.
			lblFlags.text = json["power"].AsInt.ToString();
			join = bool.Parse(json["open"].Value);
			// "lang" is parsed as an integer and shown as the matching AllianceLanguages name.
			lblLanguage.text = ((AllianceLanguages)int.Parse(json["lang"].Value)).ToString();
			lblJoinOrApply.text = LocalizationManager.Instance.GetText(join ? "tid_join" : "tid_apply");
		}
	}

	public void ButtonJpoinOrAbblyPressed()
	{
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		if (join)
		{
			controller.JoinPressed(data);
		}
		else
		{
			controller.ApplyPressed(data);
		}
	}
}
