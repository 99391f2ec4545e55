/*
 * On Awake starts an endless coroutine that, every timeWaiting seconds, starts an iTween rotation
 * by amountPerTurn about the forward axis lasting timePerTurn.
 */
using UnityEngine;
using System.Collections;

public class StepRotation : MonoBehaviour
{	
	public float amountPerTurn	= 0f;
	public float timePerTurn;
	public float timeWaiting;

	void Awake()
	{
		StartCoroutine(Rotate());
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	public IEnumerator Rotate()
	{
		while (true)
		{
			iTween.RotateBy(gameObject, Vector3.forward*amountPerTurn, timePerTurn);
			yield return new WaitForSeconds(timeWaiting);
		}
	}
}
