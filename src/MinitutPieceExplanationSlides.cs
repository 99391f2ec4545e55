using UnityEngine;

// The slides that a mini tutorial shows one after the other (a tap shows the next; the last tap closes them).
public class MinitutPieceExplanationSlides : MonoBehaviour
{
	public GameObject[] slides;

	private int _current;

	public void Init(int miniTutorial)
	{
		_current = 0;
		for (int i = 0; i < slides.Length; i++)
			slides[i].SetActive(i == 0);
	}

	void LateUpdate()
	{
		if (Input.touchCount != 1 || Input.GetTouch(0).phase != TouchPhase.Ended)
			return;
		slides[_current].SetActive(false);
		_current++;
		if (_current < slides.Length)
			slides[_current].SetActive(true);
		else
			gameObject.SetActive(false);
	}
}
