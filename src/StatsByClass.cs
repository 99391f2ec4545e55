/*
 * Per-class combat numbers copied once from a JSON entry: speed, ranged and melee cadency and
 * distance, and the pilot string.
 */
using UnityEngine;
using SimpleJSON;

public class StatsByClass
{
    public uint speed;
    public float cadency;
    public float melee_cadency;
    public float distance;
    public float melee_distance;
    public string pilot;

    public StatsByClass(JSONClass data)
    {
        this.speed = data["speed"].asUInt;
        this.cadency = data["cadency"].AsFloat;
        this.melee_cadency = data["melee_cadency"].AsFloat;
        this.distance = data["distance"].AsFloat;
        this.melee_distance = data["melee_distance"].AsFloat;
        this.pilot = data["pilot"].Value;
    }
}
