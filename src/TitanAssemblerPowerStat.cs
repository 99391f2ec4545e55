/*
 * Shows one value with an optional signed change beside it. A difference of zero shows the plain
 * value and hides the arrow and difference text. A positive difference is green with an upward
 * arrow, and a negative one is red with the arrow flipped by a negative Y scale. Both value labels
 * get the same formatted number.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanAssemblerPowerStat : MonoBehaviour {
    public Text lblValue;
    public Text lblValueDiff;
    public Text lblDifference;
    public Image arrow;

    public TitanStatsType titanStat;

    public GameObject noDiffStat;
    public GameObject diffStat;

    public void Init () {
        lblValue.text = "---";
    }


    public void SetValue(uint value, int difference) {
        lblValue.text = Tools.GetFormatedNumberString(value);
        lblValueDiff.text = Tools.GetFormatedNumberString(value);

        // Exactly one of the two layouts is active: the plain one when the difference is zero, the
        // difference one otherwise.
        noDiffStat.SetActive(difference == 0);
        diffStat.SetActive(difference != 0);

        if(difference != 0)
            lblDifference.text += string.Format("({0}{1})", difference <= 0 ? string.Empty : "+", Tools.GetFormatedNumberString(difference));

        if(difference > 0) {
            lblDifference.color = Color.green;
            lblDifference.text = Tools.GetFormatedNumberString(difference);
            arrow.transform.localScale = Vector3.one;
            arrow.GetComponent<Image>().enabled = true;
            arrow.color = Color.green;
        } else if(difference == 0) {
            lblDifference.color = Color.white;
            lblDifference.text = string.Empty;
            arrow.GetComponent<Image>().enabled = false;
            arrow.color = Color.red;
        } else if(difference < 0) {
            lblDifference.color = Color.red;
            lblDifference.text = Tools.GetFormatedNumberString(difference);
            // A -1 Y scale turns the arrow image upside down, so the same sprite points down for a
            // drop.
            arrow.transform.localScale = new Vector3(1, -1, 1);
            arrow.GetComponent<Image>().enabled = true;
            arrow.color = Color.red;
        }
    }

    
}
