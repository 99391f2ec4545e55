/*
 * Confirmation popup for an artifact. It scales in on Start, and Pressed shrinks it to zero and
 * destroys it through iTween's oncomplete "Destroy". A yes answer records the artifact as the
 * search target and loads a battle.
 */
using UnityEngine;
using UnityEngine.UI;

public class FusionArtifactTooltip : MonoBehaviour
{
    private Artifact _a;
    private bool _firstTouch = true;

    private void Start()
    {
        transform.localScale = Vector3.one;
        iTween.ScaleFrom(gameObject, Vector3.zero, 0.4f);
    }

    public void Init(Artifact a)
    {
        _a = a;
    }

    public void Pressed(bool yes)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.linear, "oncomplete", "Destroy"));
        if (yes)
        {
            GlobalVariables.Map.SEARCHING_THIS_ARTIFACT = _a;
            MainMenuController.Instance.LoadBattle();
        }
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }

    private void Update()
    {
        // The first finished touch only arms the popup, so the touch that opened it does not close
        // it. Any later finished touch dismisses it as a no.
        if (!_firstTouch && Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            Pressed(false);
            return;
        }
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            _firstTouch = false;
        }
    }
}
