/*
 * Holds the auto-battle button's Button reference and clears it on destroy.
 */
using UnityEngine;
using UnityEngine.UI;


public class AutoBattlePointsButton : MonoBehaviour
{
    public Button btn;

   private void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref btn);
    }
}
