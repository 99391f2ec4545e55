/*
 * Fills the rows of the titan detail table with the titan's stats, including the pilot's bonus,
 * plus a power row and a level row. The first and second value of each stat are read from the same
 * withPilotStats fields, power and level are compared with themselves, so each row is sent a
 * difference of zero. Integer stats go to the uint overload of the row's SetValue, and the two
 * resistances go to the float overload with percentage set.
 */
using UnityEngine;

public class TitaDetailnStatsTable : MonoBehaviour {
    public TitanAssemblerStatsLine[] lines;
    Titan titan;

    public TitanAssemblerPowerStat powerLine;
    public TitanAssemblerPowerStat levelLine;

    public void Init(Titan t) {
        titan = t;
        foreach(TitanAssemblerStatsLine line in lines) {
            // Each row's Init sets its localized label and a "---" value before the real values
            // are written.
            line.Init();
        }

        SetStats();
    }


    public void SetStats() {
        uint range1 = titan.withPilotStats.rangeDamage;
        uint melee1 = titan.withPilotStats.meleeDamage;
        uint armor1 = titan.withPilotStats.armor;
        uint movSpeed1 = titan.withPilotStats.movementSpeed;
        float energyResistance1 = titan.withPilotStats.energyResistance;
        float balisticResistance1 = titan.withPilotStats.balisticResistance;

        uint range2 = titan.withPilotStats.rangeDamage;
        uint melee2 = titan.withPilotStats.meleeDamage;
        uint armor2 = titan.withPilotStats.armor;
        uint movSpeed2 = titan.withPilotStats.movementSpeed;
        float energyResistance2 = titan.withPilotStats.energyResistance;
        float balisticResistance2 = titan.withPilotStats.balisticResistance;

        // Power and level are read straight from the titan, so the differences computed for them
        // at the end are zero.
        uint pwr2 = titan.withPilotPower;
        uint lvl2 = titan.level;

        foreach(TitanAssemblerStatsLine line in lines) {
            uint value1 = 0;
            uint value2 = 0;
            switch(line.titanStat) {
                case TitanStatsType.ARMOR: {
                        value1 = armor1;
                        value2 = armor2;
                        // The uint subtraction wraps when the second value is larger and the cast
                        // brings it back as a negative int. For example, 5 - 7 wraps to
                        // 4294967294, which casts to -2.
                        line.SetValue(value1, (int)(value1 - value2));
                        break;
                    }

                case TitanStatsType.BALISTIC_RESISTANCE: {
                        float floatVal1 = balisticResistance1;
                        float floatVal2 = balisticResistance2;
                        line.SetValue(floatVal1, floatVal1 - floatVal2, true);
                        break;
                    }

                case TitanStatsType.ENERGY_RESISTANCE: {
                        float floatVal1 = energyResistance1;
                        float floatVal2 = energyResistance2;
                        line.SetValue(floatVal1, floatVal1 - floatVal2, true);
                        break;
                    }

                case TitanStatsType.MELEE_DAMAGE: {
                        value1 = melee1;
                        value2 = melee2;
                        line.SetValue(value1, (int)(value1 - value2));
                        break;
                    }

                case TitanStatsType.MOVEMENT_SPEED: {
                        value1 = movSpeed1;
                        value2 = movSpeed2;
                        line.SetValue(value1, (int)(value1 - value2));
                        break;
                    }

                case TitanStatsType.RANGE_DAMAGE: {
                        value1 = range1;
                        value2 = range2;
                        line.SetValue(value1, (int)(value1 - value2));
                        break;
                    }
            }
        }

        powerLine.SetValue(titan.withPilotPower, (int)(titan.withPilotPower - pwr2));
        levelLine.SetValue(titan.level, (int)(titan.level - lvl2));
    }
}
