/*
 * Labels one rank divider with its level number.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankDividerElement : MonoBehaviour 
{
    public Text lbl;
    public void Init(int lvl)
    {
        lbl.text = lvl.ToString();
    }
}
