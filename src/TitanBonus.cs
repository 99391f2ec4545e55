/*
 * Builds a bonus from one JSON object, mapping its type string to an enum and passing the same
 * object to TitanStatsBonus for the stat fields.
 */
using SimpleJSON;

public class TitanBonus {
  public TitanBonus(JSONClass obj){
    textId = obj["text_id"].Value;
    assemblerLevel = obj["assembler_level"].AsInt;

    // A type string matching none of the cases leaves type at its default value.
    switch(obj["type"].Value){
    case "mod":
      type = TitanBonusType.MOD;
      break;
    case "cat":
      type = TitanBonusType.CAT;
      break;
    case "evo":
      type = TitanBonusType.EVO;
      break;
    case "secret":
      type = TitanBonusType.SECRET;
      break;
    }

    combo = obj["combo"].asUInt;
    stats = new TitanStatsBonus(obj);
  }

  public string textId;
  int assemblerLevel;

  public TitanBonusType type;
  public uint combo;
  public TitanStatsBonus stats;
}
