/*
 * Compares two titans side by side in the collection view. Init sets each row's label and then
 * SetStats. SetStats reads the base stats of both titans and sends each row the pair that matches
 * its stat type: the uint overload for armor, melee, movement speed and range, and the float
 * overload with percentage for both resistances. The power line shows both with-pilot power
 * values, and the level line shows a fixed "30".
 */
using UnityEngine;
using UnityEngine.UI;

public class TitanCollectionStatsTable : MonoBehaviour {
    public TitanCollectionStatLine[] lines;

    /// <summary>
    /// Both titans must be set before SetStats runs, because it reads their stats without checking
    /// for null.
    /// </summary>
    public Titan titan1;
    public Titan titan2;

    public Text powerLine;
    public Text levelLine;

    public void Init(Titan t1, Titan t2) {
        titan1 = t1;
        titan2 = t2;

        foreach(TitanCollectionStatLine line in lines) {
            line.Init();
        }

        SetStats();
    }

    public void SetStats() {
        uint range1 = titan1.stats.rangeDamage;
        uint melee1 = titan1.stats.meleeDamage;
        uint armor1 = titan1.stats.armor;
        uint movSpeed1 = titan1.stats.movementSpeed;
        float energyResistance1 = titan1.stats.energyResistance;
        float balisticResistance1 = titan1.stats.balisticResistance;

        uint range2 = titan2.stats.rangeDamage;
        uint melee2 = titan2.stats.meleeDamage;
        uint armor2 = titan2.stats.armor;
        uint movSpeed2 = titan2.stats.movementSpeed;
        float energyResistance2 = titan2.stats.energyResistance;
        float balisticResistance2 = titan2.stats.balisticResistance;

        foreach(TitanCollectionStatLine line in lines) {
            uint value1 = 0;
            uint value2 = 0;
            // Rows whose stat type has no case here keep the "---" that Init gave them.
            switch(line.titanStat) {
                case TitanStatsType.ARMOR: {
                        value1 = armor1;
                        value2 = armor2;
                        line.SetValue(value1, value2);
                        break;
                    }

                case TitanStatsType.BALISTIC_RESISTANCE: {
                        float floatVal1 = balisticResistance1;
                        float floatVal2 = balisticResistance2;
                        line.SetValue(floatVal1, floatVal2, true);
                        break;
                    }

                case TitanStatsType.ENERGY_RESISTANCE: {
                        float floatVal1 = energyResistance1;
                        float floatVal2 = energyResistance2;
                        line.SetValue(floatVal1, floatVal2, true);
                        break;
                    }

                case TitanStatsType.MELEE_DAMAGE: {
                        value1 = melee1;
                        value2 = melee2;
                        line.SetValue(value1, value2);
                        break;
                    }

                case TitanStatsType.MOVEMENT_SPEED: {
                        value1 = movSpeed1;
                        value2 = movSpeed2;
                        line.SetValue(value1, value2);
                        break;
                    }

                case TitanStatsType.RANGE_DAMAGE: {
                        value1 = range1;
                        value2 = range2;
                        line.SetValue(value1, value2);
                        break;
                    }
            }
        }

        // Power uses withPilotPower, while the rows above use stats without the pilot bonus.
        powerLine.text = string.Format("{0} / {1}", titan1.withPilotPower, titan2.withPilotPower);
        levelLine.text = "30";
    }
}
