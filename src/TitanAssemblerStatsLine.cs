/*
 * Writes one stat row: a localized label, then the value with an optional coloured difference in
 * front. Positive differences show as lime "(+n)", negative ones as red "(n)", and zero shows
 * nothing. Resistance stats get a "%" suffix. The uint overload prints the raw value. The float
 * overload rounds both numbers first and puts two spaces between difference and value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanAssemblerStatsLine : MonoBehaviour {
    public Text lblType;
    public Text lblValue;

    public TitanStatsType titanStat;

    void OnDestroy() {
        lblType = null;
        lblValue = null;
    }

    public void Init() {
        lblType.text = LocalizationManager.Instance.GetText(titanStat);
        lblValue.text = "---";
    }


    public void SetValue(uint value, int difference) {
        lblValue.text = Tools.GetFormatedNumberString(value);

        string difStr = string.Empty;
        if(difference > 0) {
            difStr = string.Format("<color=lime>(+{0})</color>", difference);
        } else if(difference < 0){
            difStr = string.Format("<color=red>({0})</color>", difference);
        }

        string valueStr = value.ToString();
        if(titanStat == TitanStatsType.BALISTIC_RESISTANCE || titanStat == TitanStatsType.ENERGY_RESISTANCE) {
            valueStr += "%";
        }

        // The final text replaces the formatted number set above. Value 120 with difference 5
        // gives "<color=lime>(+5)</color> 120".
        lblValue.text = string.Format("{0} {1}", difStr, valueStr);
    }

    public void SetValue(float value, float difference, bool percentage) {
        lblValue.text = Tools.GetFormatedNumberString(value);

        string difStr = string.Empty;

        // The difference is rounded before the sign tests, so 0.4 rounds to 0 and shows no
        // difference. -0.4 rounds to -0, which is neither above nor below 0, so it also shows
        // nothing.
        difference = Mathf.Round(difference);
        if(difference > 0) {
            difStr = string.Format("<color=lime>(+{0})</color>", difference);
        } else if(difference < 0) {
            difStr = string.Format("<color=red>({0})</color>", difference);
        }

        value = Mathf.Round(value);
        string valueStr = value.ToString();
        if(titanStat == TitanStatsType.BALISTIC_RESISTANCE || titanStat == TitanStatsType.ENERGY_RESISTANCE) {
            valueStr += "%";
        }

        lblValue.text = string.Format("{0}  {1}", difStr, valueStr);
    }

    
}
