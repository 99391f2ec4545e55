/*
 * Keeps one SwitchableButton of a group active at a time, like a radio group. In Start, the first
 * button already active becomes current and any later active ones are switched off. Every button
 * is also given this controller, so pressing it calls SetCurrent.
 */
using UnityEngine;
using UnityEngine.UI;


public class SwitachableButtonsController : MonoBehaviour
{
    public SwitchableButton[] buttons; 
    private SwitchableButton current;

    void Start()
    {
        current = null;
        foreach (SwitchableButton b in buttons)
        {
            if (current == null && b.active)
            {
                current = b;
            }
            else if(current != null && b.active)
            {
                b.SetInactive();
            }
            b.SetController(this);
        }
    }

    public void SetCurrent(SwitchableButton b)
    {
        current = b;
        // Deactivates every other active button; a null buttons array is skipped.
        if (buttons != null)
            foreach (SwitchableButton sb in buttons)
            {
                if (sb.active && sb != current)
                {
                    sb.SetInactive();
                }
            }
    }
    
    void OnDestroy()
    {
        CleanUpUtils.CleanUp(ref buttons);
        current = null;
    }
	
}
