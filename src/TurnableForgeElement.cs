/*
 * Flips a card in two stages. Init shows the back face and resets rotation, Pressed turns to 90°,
 * FirstStep swaps faces while the card is edge-on and turns on to 180°, and TurnComplete invokes
 * the callback.
 */
using UnityEngine;

public class TurnableForgeElement : MonoBehaviour 
{
	public GameObject background;
	public GameObject data;

	private System.Action callback;
	public float time = 0.4f;

	void OnDestroy()
	{
		background = null;
		data = null;
		callback = null;
	}

	public void Init(System.Action aCallback)
	{
		callback = aCallback;
		background.gameObject.SetActive(true);
		data.gameObject.SetActive(false);
		transform.localRotation = Quaternion.identity;
	}

	public void Pressed ()
	{
		LeanTween.rotateLocal(gameObject, Vector3.up * 90f, time).setOnComplete(FirstStep);
	}
	
	public void FirstStep ()
	{
		// At 90° the card is seen edge-on, so the face swap cannot be seen.
		background.gameObject.SetActive(false);
		data.gameObject.SetActive(true);

		LeanTween.rotateLocal(gameObject, Vector3.up * 180f, time).setOnComplete(TurnComplete);
	}

	public void TurnComplete ()
	{
		if (callback != null)
		{
			callback();
		}
	}
}
