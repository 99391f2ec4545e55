/*
 * Exposes the goals button's badge objects through a static instance and opens the goals popup
 * through GoalsManager on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class GotoGoalPopupButtonControl : MonoBehaviour {

    public GameObject notificationObj;
    public Text notificationText;
    
    public static GotoGoalPopupButtonControl instance;

	void OnDestroy()
    {
        notificationText = null;
        notificationObj = null;
        if (instance == this) instance = null;
    }

    private void Awake()
    {
        instance = this;
    }
    public void OnClick()
    {
        GoalsManager.instance.GoToGoalsPressed();
    }
}
