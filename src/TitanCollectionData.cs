/// <summary>
/// One collection entry: numeric id, titan class, category, attack type, modification and active
/// flag, all set once. name looks up "tid_collections_name_" plus the id each time it is read.
/// </summary>
public class TitanCollectionData
{
    public int id;
    public TitanClass titanClass;
    public TitanCategory category;
    public AttackType attackType;
    public TitanPartModification modification;
    public bool active;

    public TitanCollectionData(int aId, TitanClass tc, TitanCategory tCat, AttackType tAttack, TitanPartModification tMod, bool aActive)
    {
        id = aId;
        titanClass = tc;
        category = tCat;
        attackType = tAttack;
        modification = tMod;
        active = aActive;
    }

    public string name
    {
        get { return LocalizationManager.Instance.GetText("tid_collections_name_" + id); }
    }

}
