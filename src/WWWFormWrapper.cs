/*
 * Adapts a Unity WWWForm to IFormWrapper so shared form-filling code can add fields to it.
 */
using UnityEngine;

/// <summary>
/// WWW form wrapper.
/// </summary>
public class WWWFormWrapper : IFormWrapper
{
	private WWWForm _form;

	public WWWFormWrapper (WWWForm form)
	{
		_form = form;
	}

	public void AddField (string fieldName, string value)
	{
		_form.AddField (fieldName, value);
	}
}
