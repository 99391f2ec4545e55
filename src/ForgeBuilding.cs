/*
 * Models the forge: a roll counter and cooldown for box type 1, and free-roll counts for each box
 * type. ForgeCost gives the rolls per cycle and the wait time, and when startTs is non-zero and
 * the wait has passed, the rolls refill both on load and on Roll. Roll, Reset and Speedup save the
 * player after changing state, and CreateJSONData writes only types 1 to 3.
 */
using UnityEngine;

using SimpleJSON;

/// <summary>
/// Per-box costs in the single-letter resource keys, plus rolls per cycle and cooldown length in
/// seconds and in credits.
/// </summary>
public class ForgeCost
{
    public int c;
    public int t;
    public int u;
    public int rolls;
    public int waitTime;
    public int waitCredits;

    public ForgeCost(JSONClass obj)
    {
        this.c = obj["c"].AsInt;
        this.t = obj["t"].AsInt;
        this.u = obj["u"].AsInt;
        this.rolls = obj["rolls"].AsInt;
        this.waitTime = obj["wait_time"].AsInt;
        this.waitCredits = obj["wait_c"].AsInt;
    }
}

public class ForgeBuilding
{
    public PlayerTitanPart forging;
    public int startTs;
    public int numRolls;
    public ObmelorDictionary<int, int> free;

    public ForgeBuilding(JSONClass obj)
    {
        var jsonBoxes = obj["types"].AsObject;
        var b1 = jsonBoxes["1"].AsObject;
        this.startTs = b1["start"].AsInt;
        this.numRolls = b1["rolls"].AsInt;
        // A non-zero startTs means a cooldown is running: if it has ended, the rolls refill and
        // the timer clears; otherwise no rolls are left.
        if (this.startTs != 0)
        {
            ForgeCost forgeCost = GameDataManager.Instance.forgeBoxes[1].forgeCost;
            if (this.startTs + forgeCost.waitTime < Utils.GetTimestamp())
            {
                this.numRolls = forgeCost.rolls;
                this.startTs = 0;
            }
            else
            {
                this.numRolls = 0;
            }
        }

        this.free = new ObmelorDictionary<int, int>();
        foreach (var box in jsonBoxes) {
            // Each box key is parsed as an int type id, so a non-numeric key throws here.
            this.free.Add(int.Parse(box.Key), box.Value.AsObject["free"].AsInt);
        }
    }

    public bool HasFree(int type) {
        return free.ContainsKey(type) && free[type] > 0;
    }

    public void AddFree(int type, int num) {
        if (this.free.ContainsKey(type)) {
            this.free[type] += num;
        } else {
            this.free.Add(type, num);
        }
        Debug.Log("Added free: " + type + " | " + num);
    }

    /// <summary>
    /// Returns true when this use spends the last free roll of the type.
    /// </summary>
    public bool UseFree(int type) {
        this.free[type] -= 1;        
        return this.free[type] <= 0;
    }

	public void SetForgingData(PlayerTitanPart aForging)
	{
        this.forging = aForging;
	}

    public void Roll() {
        if (this.startTs != 0) {
            ForgeCost forgeCost = GameDataManager.Instance.forgeBoxes[1].forgeCost;
            // Example with rolls 3 and waitTime 3600: after three Rolls startTs is set, and a Roll
            // more than an hour later refills to 3, then uses one, leaving 2.
            if (this.startTs + forgeCost.waitTime < Utils.GetTimestamp()) {
                this.numRolls = forgeCost.rolls;
                this.startTs = 0;
            } else {
                ConnectionManager.Instance.SendError("Forge weird", string.Empty);
                // Setting 1 here makes the decrement below leave 0, which restarts the cooldown.
                this.numRolls = 1;
            }
        }

        this.numRolls -= 1;
        
        if (this.numRolls <= 0) {
            this.startTs = Utils.GetTimestamp();
        }

        PlayerManager.Instance.player.SaveData();
    }

    public void Reset() {
        ForgeCost forgeCost = GameDataManager.Instance.forgeBoxes[1].forgeCost;
        this.numRolls = forgeCost.rolls;
        this.startTs = 0;
        PlayerManager.Instance.player.SaveData();        
    }

    /// <summary>
    /// Same effect as Reset: full rolls and no cooldown.
    /// </summary>
    public void Speedup()
    {
        ForgeCost forgeCost = GameDataManager.Instance.forgeBoxes[1].forgeCost;
        this.numRolls = forgeCost.rolls;
        this.startTs = 0;

        PlayerManager.Instance.player.SaveData();
    }

	public JSONClass CreateJSONData()
	{
        JSONClass jsonPlayer = new JSONClass();
        JSONClass jsonTypes = new JSONClass();
        JSONClass jsonType = new JSONClass();
        jsonType["start"] = new JSONData(this.startTs);
        jsonType["rolls"] = new JSONData(this.numRolls);
        // Free counts for types other than 1, 2 and 3 are not written, so they are lost on save.
        jsonType["free"] = new JSONData(this.free.ContainsKey(1) ? this.free[1] : 0);
        jsonTypes["1"] = jsonType;

        jsonTypes["2"] = new JSONClass();
        jsonTypes["2"]["free"] = new JSONData(this.free.ContainsKey(2) ? this.free[2] : 0);
        jsonTypes["3"] = new JSONClass();
        jsonTypes["3"]["free"] = new JSONData(this.free.ContainsKey(3) ? this.free[3] : 0);

		jsonPlayer["types"] = jsonTypes;
        return jsonPlayer;
	}
}
