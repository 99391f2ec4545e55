/*
 * Wraps one skill's JSON entry. type, type_effect, affects and level_max are copied once at
 * construction, while range, cooldown, duration, effect and cost are read from the kept JSON on
 * each call and scaled by level through getValue.
 */
using UnityEngine;
using SimpleJSON;

public class SkillsParams
{
    private JSONClass objData;
    public int type;
    public int type_effect;
    public string affects;
    public int levelMax;

    public SkillsParams(JSONClass data)
    {
        this.objData = data;
        this.type = this.objData["type"].AsInt;
        this.type_effect = this.objData["type_effect"].AsInt;
        this.affects = this.objData["affects"].Value;
        this.levelMax = this.objData["level_max"].AsInt;
    }

    public float getRange(int level)
    {
        return getValue(level, this.objData["range_min"].AsFloat, this.objData["range_max"].AsFloat, 0);
    }

    public float getCoolDown(int level)
    {
        return getValue(level, this.objData["cooldown_min"].AsFloat, this.objData["cooldown_max"].AsFloat, 0);
    }

    public float getDuration(int level)
    {
        return getValue(level, this.objData["duration_min"].AsFloat, this.objData["duration_max"].AsFloat, 0);
    }

    public float getEffect(int level)
    {
        return getValue(level, this.objData["effect_min"].AsFloat, this.objData["effect_max"].AsFloat, this.objData["effect_last"].AsFloat);
    }

    public int[] getCost(int level)
    {
        // Returns two entries, the "t" cost then the "u" cost, each rounded to the nearest int.
        int[] cost = new int[] {Mathf.RoundToInt(getValue(level, this.objData["t_min"].AsFloat, this.objData["t_max"].AsFloat, this.objData["t_last"].AsFloat)), Mathf.RoundToInt(getValue(level, this.objData["u_min"].AsFloat, this.objData["u_max"].AsFloat, this.objData["u_last"].AsFloat))};
        return cost;
    }

    /// <summary>
    /// Level 1 or below, or min equal to max, returns min. Otherwise a linear step from min plus a
    /// squared term reaches last at level_max. Example: min 10, max 20, last 30, level_max 5, level
    /// 3 gives 10 + 2.5·2 + 0.625·4 = 17.5.
    /// </summary>
    public float getValue(int level, float min, float max, float last)
    {
        if (level < 2)
        {
            return min;
        }
        if (min == max)
        {
            return min;
        }
        return min + ((max-min) / (this.objData["level_max"].AsInt - 1)) * (level - 1) + ((last-max) / Mathf.Pow((this.objData["level_max"].AsInt - 1), 2)) * Mathf.Pow((level - 1), 2);
    }
}
