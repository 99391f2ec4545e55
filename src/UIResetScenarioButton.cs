/*
 * Handles a scenario button click. After the click sound, and only while
 * GlobalVariables.IN_PLAY_MODE is set, it runs the first enabled action among reset, win and
 * tileID, and otherwise loses the game.
 */
using UnityEngine;

public class UIResetScenarioButton : MonoBehaviour
{
    public bool win;
    public bool tileID;
    public bool reset = true;
    public void OnClick()
    {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

        if (GlobalVariables.IN_PLAY_MODE)
        {
            // reset defaults to true, so win and tileID act only when reset is cleared.
            if (reset)
            {
                Application.LoadLevel(Application.loadedLevel);
            }
            else if (win)
            {
                EndSequenceManager.instance.sendCommandFinishPVEBattle(true);
                EndSequenceManager.instance.StartEndSequence(true, false);
            }
            else if (tileID)
            {
                GridControl.instance.showTileID = !GridControl.instance.showTileID;
            }
            else
            {
                PlayModeUIControl.instance.LoseGame(false);
            }

        }

    }
}
