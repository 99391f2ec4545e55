/*
 * Describes one titan part by class, category, modification, part type and attack type, built
 * either by parsing a key string or from enum values directly. PartToId, DataToId and
 * parteInfoName turn those enums back into the same lower-case id in
 * class_category_modification_type order, and for arm parts the type segment gets an attack-type
 * prefix.
 */
using UnityEngine;

public class TitanPart {
  public string refname;
  public AttackType attackType;
  public TitanCategory titanCategory;
  public TitanPartType partType;
  public TitanPartModification partModification;
  public TitanClass titanClass;


  /// <summary>
  /// Uses only class, category and modification, so parts that differ in part type or attack type
  /// share this text id.
  /// </summary>
  public string name_tid{
    get{
      return string.Format("tid_collections_{0}_{1}_{2}", titanClass.ToString().ToLower(),titanCategory.ToString().ToLower(),partModification.ToString().ToLower());
    }
  }

  public TitanPart(string strClass, string key) {
    string strKey = key;
    this.refname = key;
    // A four-segment key has the attack type second, so the segments are reordered:
    // "arm_melee_pro_x" gives p1=arm, p4=melee, p2=pro, p3=x. Any other length uses the first
    // three segments with no attack type, and fewer than three segments throws
    // IndexOutOfRangeException.
    string[] keyparts = strKey.Split('_');
    string p1 = string.Empty;
    string p2 = string.Empty;
    string p3 = string.Empty;
    string p4 = string.Empty;
    if (keyparts.Length == 4) { 
      p1 = keyparts[0];
      p2 = keyparts[2];
      p3 = keyparts[3];
      p4 = keyparts[1];
    }
    else {
      p1 = keyparts[0];
      p2 = keyparts[1];
      p3 = keyparts[2];
      p4 = string.Empty;
    }

    // A class string not listed here leaves titanClass at its default, and the same holds for the
    // unmatched category, modification, attack and part branches below.
    if (strClass == "ranged" || strClass == "range") {
      titanClass = TitanClass.RANGED;
    }
    else if (strClass == "tank") {
      titanClass = TitanClass.TANK;
    }
    else if (strClass == "support") {
      titanClass = TitanClass.SUPPORT;
    }
    else if (strClass == "healer") {
      titanClass = TitanClass.HEALER;
    }

    if(p2 == "basic") titanCategory = TitanCategory.BASIC;
    else if(p2 == "pro") titanCategory = TitanCategory.PRO;
    else if(p2 == "elite") titanCategory = TitanCategory.ELITE;


    if(p3 == "x") partModification = TitanPartModification.X;
    else if(p3 == "y") partModification = TitanPartModification.Y;
    else if(p3 == "z") partModification = TitanPartModification.Z;

    if (p4 == string.Empty) {
      attackType = AttackType.NONE;
    }
    else if (p4 == "ranged" || p4 == "range") {
      attackType = AttackType.RANGED;
    }
    else if (p4 == "melee") {
      attackType = AttackType.MELEE;
    }

    if(p1 == "legs"){
      partType = TitanPartType.LEGS;
    }
    else if(p1 == "arm") {
      partType = TitanPartType.ARM;
    }
    else if(p1 == "body") {
      partType = TitanPartType.BODY;
    }
  }

  public TitanPart(AttackType aAttackType, TitanCategory aCategory, TitanPartType aPartType, TitanPartModification aPartModification, TitanClass aTitanClass ){
    attackType = aAttackType;
    titanCategory = aCategory;

    partType = aPartType;
    partModification = aPartModification;
    titanClass = aTitanClass;
  }
  
  public void SetBaseStats(int aTime, uint aArmorMin, uint aArmorMax, uint aDamageMin, uint aDamageMax){
  }
  
  /// <summary>
  /// Indexes Constants.colors by the rarity's integer value, so the array needs an entry for every
  /// rarity value.
  /// </summary>
  public static Color GetColorForThisPiece(PlayerTitanPart ptp){
    return Constants.colors[(int)ptp.rarity];
  }
  
  public string parteInfoName {
    get {
      // Gives the same string as PartToId, e.g. "ranged_pro_x_melee_arm" for a ranged-class pro X
      // melee arm, or "tank_basic_y_legs" for tank legs.
      string strArmType = (partType == TitanPartType.ARM) ? string.Format("{0}_{1}", attackType.ToString(), partType.ToString()) : partType.ToString();
      string token = string.Format("{0}_{1}_{2}_{3}", titanClass.ToString(), titanCategory.ToString(), partModification.ToString(), strArmType).ToLower();
      return token;
    }
  }
  


  public string Id() {
    return(PartToId(this).ToLower());
  }
  
  public static string PartToId(TitanPart p) {
    string strArmType = (p.partType == TitanPartType.ARM) ? string.Format("{0}_{1}", p.attackType.ToString(), p.partType.ToString()) : p.partType.ToString();
    string id = string.Format("{0}_{1}_{2}_{3}", p.titanClass.ToString(), p.titanCategory.ToString(), p.partModification.ToString(), strArmType).ToLower();
    return id;
  }
  
  /// <summary>
  /// Builds the id without a TitanPart instance, and the attack type only enters the string when
  /// the part type is ARM.
  /// </summary>
  public static string DataToId(AttackType aAttackType, TitanCategory tc, TitanPartType aPartType, TitanPartModification aPartModification, TitanClass aTitanClass){
    string strArmType = (aPartType == TitanPartType.ARM) ? string.Format("{0}_{1}", aAttackType.ToString(), aPartType.ToString()) : aPartType.ToString();
    return string.Format("{0}_{1}_{2}_{3}", aTitanClass.ToString(), tc.ToString(), aPartModification.ToString(), strArmType).ToLower();
  }

  /// <summary>
  /// Unlike the ids above, this keeps enum casing, puts part type first and leaves out class and
  /// attack type, e.g. "LEGS_BASIC_Y".
  /// </summary>
  public string ToBonusName(){
    return string.Format("{0}_{1}_{2}", partType.ToString(),titanCategory.ToString(),partModification.ToString());
  }

  public static bool PartIsMaximumSubCategory(PlayerTitanPart ptp){
    return false;
  }
}
