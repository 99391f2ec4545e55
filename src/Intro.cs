/*
 * Runs a timed intro of three image panels followed by a mentor screen, and reports each step to
 * analytics. Init stores the callbacks and shows the first panel. LateUpdate then moves to the
 * next step after five seconds or on a single finished touch, going through Sequence02,
 * Sequence03, Mentor and Finish. _currentSequence holds the current step. Finish calls both
 * callbacks, hides the mentor and destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Intro : MonoBehaviour {

	public Image[] images;
	public Text[] texts;

	/// <summary>
	/// Current step: 0 until Init, 1 to 3 for the panels, 4 for the mentor and 5 once finished.
	/// LateUpdate's switch ignores 0 and 5.
	/// </summary>
	short _currentSequence;

	float _countTime = 5f;

	Action	_callback;
	Action	_onFinishedCallback;

	public static Intro instance;

	public GameObject mentor;

	void	OnDestroy()
	{
		_callback = null;
		_onFinishedCallback = null;

		CleanUpUtils.CleanUp(ref images);
		CleanUpUtils.CleanUp(ref texts);

		if (instance == this)
			instance = null;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	public void Init(Action callback, Action onFinished = null)

	{
		AnalyticsManager.Instance.IntroStart();

		_callback = callback;
		_onFinishedCallback = onFinished;

		Sequence01();
	}

	void Sequence01()
	{
		_currentSequence = 1;
		AnalyticsManager.Instance.Intro(_currentSequence);

		images[0].gameObject.SetActive(true);

		// On iPhone, moves the panel's first child to a fixed x and centres the panel
		// horizontally, keeping both y values.
		if (Tools.Is_iPhone())
		{
			images[0].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(-655.08f, images[0].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y);
			images[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, images[0].GetComponent<RectTransform>().anchoredPosition.y);
		}

		iTween.ScaleTo(images[0].gameObject, Vector3.one, 4f);
	}

	void Sequence02()
	{
		_currentSequence = 2;
		AnalyticsManager.Instance.Intro(_currentSequence);

		images[1].gameObject.SetActive(true);

		if (Tools.Is_iPhone())
		{
			images[1].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(688.3f, images[1].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y);
			images[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, images[1].GetComponent<RectTransform>().anchoredPosition.y);
		}

		iTween.ScaleTo(images[1].gameObject, Vector3.one, 4f);
	}

	void Sequence03()
	{
		_currentSequence = 3;
		AnalyticsManager.Instance.Intro(_currentSequence);

		images[2].gameObject.SetActive(true);

		if (Tools.Is_iPhone())
		{
			images[2].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(1361.7f, images[2].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y);
		}
	}

	void Finish()
	{
		 _currentSequence = 5;
		AnalyticsManager.Instance.Intro(_currentSequence, true);
		AnalyticsManager.Instance.IntroEnd();

		AnalyticsManager.Instance.BattleStart(-1, GlobalVariables.SELECTED_TITANS, 3);

		// Called without a null check, so Init needs a non-null callback; onFinished is optional.
		_callback();

		mentor.SetActive(false);

		if (_onFinishedCallback != null)
		{
			_onFinishedCallback();
		}

		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}

	void Mentor()
	{
		mentor.SetActive(true);

		_currentSequence = 4;
		AnalyticsManager.Instance.Intro(_currentSequence);
	}

	void LateUpdate()
	{
		// The countdown runs only below step 4. The timer is reset to 5 when the mentor step
		// starts, so that step can end only through a touch.
		if (_currentSequence < 4)

			_countTime -= Time.deltaTime;
		
		if (_countTime <= 0f)
		{
			_countTime = 5f;
			
			switch (_currentSequence)
			{
			case 0:
				break;
			case 1:
				Sequence02();
				break;
			case 2:
				Sequence03();
				break;
			case 3:
				Mentor();
				break;
			case 4:
				Finish();
				break;
			default:
				break;
			}
		}
		
		// A single touch that ends acts like an expired timer: it resets the countdown and
		// advances one step.
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				_countTime = 5f;
				
				switch (_currentSequence)
				{
				case 0:
					break;
				case 1:
					Sequence02();
					break;
				case 2:
					Sequence03();
					break;
				case 3:
					Mentor();
					break;
				case 4:
					Finish();
					break;
				default:
					break;
				}
			}
		}
	}
}
