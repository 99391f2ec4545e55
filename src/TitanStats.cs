/*
 * Holds a titan's six base combat stats, read from JSON by the second constructor. Clone copies
 * every field into a new instance, and because all fields are value types the copy is fully
 * independent.
 */
using SimpleJSON;

public class TitanStats {
  public TitanStats() {
  }

  /// <summary>
  /// Damage, armor and speed are read as unsigned ints, while the two resistances are floats.
  /// </summary>
  public TitanStats(JSONClass obj){
    armor = obj["armor"].asUInt;
    movementSpeed = obj["speed"].asUInt;
    rangeDamage = obj["dmg_range"].asUInt;
    meleeDamage = obj["dmg_melee"].asUInt;
    balisticResistance = obj["resb"].AsFloat;
    energyResistance = obj["rese"].AsFloat;
  }

  public uint rangeDamage;
  public uint meleeDamage;
  public uint armor;
  public uint movementSpeed;
  public float energyResistance;
  public float balisticResistance;

  public TitanStats Clone(){
    TitanStats st = new TitanStats();
    st.rangeDamage = rangeDamage;
    st.meleeDamage = meleeDamage;
    st.armor = armor;
    st.movementSpeed = movementSpeed;
    st.energyResistance = energyResistance;
    st.balisticResistance = balisticResistance;
    return st;
  }
}
