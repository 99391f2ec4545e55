/*
 * Writes a stat row for the fuser, with the current value and an optional new value beside it. The
 * new value turns green only when it is higher than the current one, and is white otherwise. When
 * the new value is not shown its label is empty. The float overload adds "%" to the current value,
 * and to the new value only if it is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanFuserStatsLine : MonoBehaviour {
    public Text lblType;
    public Text lblValue;
    public Text lblValueMod;

    public TitanStatsType titanStat;

    void OnDestroy(){
        lblType = null;
        lblValue = null;
        lblValueMod = null;
    }

    public void Init(){
        lblType.text = LocalizationManager.Instance.GetText(titanStat);
    }

    public void SetValue(uint value, uint newValue, bool showNewValue){
        lblValue.text = Tools.GetFormatedNumberString(value);
        lblValueMod.text = !showNewValue ? string.Empty : Tools.GetFormatedNumberString(newValue);
        // The colour is set even when the new value is hidden, which has no visible effect because
        // the label is empty.
        lblValueMod.color = newValue <= value ? Color.white : Color.green;
    }

    public void SetValue(float value, float newValue, bool showNewValue, bool percentage) {
        string valueStr = Tools.GetFormatedNumberString(value);
        string newValueStr = !showNewValue ? string.Empty : Tools.GetFormatedNumberString(newValue);

        if(percentage) {
            valueStr += "%";
            newValueStr += !showNewValue ? string.Empty : "%";
        }

        lblValue.text = valueStr;
        lblValueMod.text = newValueStr;
        lblValueMod.color = newValue <= value ? Color.white : Color.green;
    }

    
}
