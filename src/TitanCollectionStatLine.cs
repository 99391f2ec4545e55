/*
 * Writes one collection stat row and its stat icon. When the two values are equal it shows value1
 * formatted. When they differ it shows " (value1 / value2)", formatting only value2, and the float
 * overload adds "%" to both when percentage is set. If no icon exists for the stat, the icon image
 * is scaled to zero to hide it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanCollectionStatLine : MonoBehaviour {
    public Text lblType;
    public Text lblValue;
    public Image arrow;

    public TitanStatsType titanStat;

    public void Init() {
        lblType.text = LocalizationManager.Instance.GetText(titanStat);
        lblValue.text = "---";
    }


    /// <summary>
    /// For example, 50 and 50 show "50", while 50 and 80 show " (50 / 80)".
    /// </summary>
    public void SetValue(uint value1, uint value2) {
        lblValue.text = Tools.GetFormatedNumberString(value1);

        if(value1 != value2) {
            lblValue.text = string.Format(" ({0} / {1})", value1, Tools.GetFormatedNumberString(value2));
        }

        UnityEngine.Sprite icon = SharedImagesManagerEx.Instance.GetStatIcon(titanStat);

        if(icon != null) {
            arrow.sprite = icon;
            arrow.transform.localScale = new Vector3(1, 1, 1);
        } else {
            // A zero scale hides the image but leaves it enabled, and a later call with an icon
            // restores scale 1.
            arrow.transform.localScale = new Vector3(0, 0, 0);
        }
    }

    public void SetValue(float value1, float value2, bool percentage) {
        lblValue.text = Tools.GetFormatedNumberString(value1);

        if(value1 != value2 && percentage == true) {
            lblValue.text = string.Format(" ({0}% / {1}%)", value1, Tools.GetFormatedNumberString(value2));
        } else if(value1 != value2 && percentage == false) {
            lblValue.text = string.Format(" ({0} / {1})", value1, Tools.GetFormatedNumberString(value2));
        }

        UnityEngine.Sprite icon = SharedImagesManagerEx.Instance.GetStatIcon(titanStat);

        if(icon != null) {
            arrow.sprite = icon;
            arrow.transform.localScale = new Vector3(1, 1, 1);
        } else {
            arrow.transform.localScale = new Vector3(0, 0, 0);
        }
    }


}
