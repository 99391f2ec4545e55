/*
 * Flips the global BARRIERS_ON flag, then reloads the currently loaded scene by index.
 */
using UnityEngine;

public class UITurnBarriersButtonControl: MonoBehaviour
{
    public void OnClick(){
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        GlobalVariables.BARRIERS_ON = !GlobalVariables.BARRIERS_ON;
        Application.LoadLevel(Application.loadedLevel);
    }
}
