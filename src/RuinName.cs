/*
 * A floating name label that follows a world-space target every LateUpdate and can show a medal
 * and a light beam. Init must run before ShowLightBeam, because Init stores the beam's starting
 * colour and builds the grey disabled colour from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuinName: MonoBehaviour
{

	public Transform target;
	private RectTransform _rectTransform;
    public GameObject medal;
    public Image lightBeam;
    public Color initialColor;
    public float initialAlpha;
    private Color disabledColor;

	public RuinName()
	{}


	void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();

	}

    public void Init (string lName, bool showMedal) 
    {

        transform.Find("RuinName").GetComponent<Text>().text = lName.ToUpper();
        medal.gameObject.SetActive(showMedal);
        initialColor = lightBeam.color;
        disabledColor = Color.grey;
        // Grey takes the beam's original alpha, so a disabled beam is just as transparent as an
        // enabled one.
        disabledColor.a = initialColor.a;
        HideLightBeam();
    }


    void LateUpdate()
    {
        updatePosition();
    }

	public void updatePosition()
    {
        // The offset scales with screen height: for example, 1120 pixels gives -40.
        _rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, -Screen.height/28f);
        _rectTransform.localRotation = Quaternion.Euler(0, 0, 0);
    }
    public void ShowLightBeam(bool canPlay)
    {
        lightBeam.gameObject.SetActive(true);
        lightBeam.color = ! canPlay ? disabledColor : initialColor;

    }
    public void HideLightBeam()
    {
        lightBeam.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        target = null;
        _rectTransform = null;
        medal = null;
        CleanUpUtils.CleanUp(ref lightBeam);
    }

}
