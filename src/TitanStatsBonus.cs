/*
 * Holds bonus amounts for the same six stats as TitanStats, all as floats. Clone returns an
 * independent copy.
 */
using SimpleJSON;

public class TitanStatsBonus {
  public TitanStatsBonus() {
  }

  /// <summary>
  /// TitanBonus passes its whole JSON object here, so these keys sit beside type and combo. The
  /// damage keys are dmgr and dmgm, not the dmg_range and dmg_melee keys that TitanStats reads.
  /// </summary>
  public TitanStatsBonus(JSONClass obj){
    armor = obj["armor"].AsFloat;
    movementSpeed = obj["speed"].AsFloat;
    rangeDamage = obj["dmgr"].AsFloat;
    meleeDamage = obj["dmgm"].AsFloat;
    balisticResistance = obj["resb"].AsFloat;
    energyResistance = obj["rese"].AsFloat;
  }

  public float rangeDamage;
  public float meleeDamage;
  public float armor;
  public float movementSpeed;
  public float energyResistance;
  public float balisticResistance;

  public TitanStatsBonus Clone(){
    TitanStatsBonus st = new TitanStatsBonus();
    st.rangeDamage = rangeDamage;
    st.meleeDamage = meleeDamage;
    st.armor = armor;
    st.movementSpeed = movementSpeed;
    st.energyResistance = energyResistance;
    st.balisticResistance = balisticResistance;
    return st;
  }
}
