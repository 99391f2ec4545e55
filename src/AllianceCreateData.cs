/*
 * Carries the fields of an alliance create or edit request. Language is exposed as an int backed
 * by the AllianceLanguages enum, and Clone copies every field into a new instance.
 */
using UnityEngine;

public class AllianceCreateData
{
    public string id;
    public string method = "POST";
    public bool changeName;
    public string allianceName;
    public string motto;
    private AllianceLanguages _language = AllianceLanguages.ENGLISH;
    public int language
    {
        get
        {
            return (int)this._language;
        }
        set
        {
            // The cast does not check the range, so an int outside the enum is stored as given.
            this._language = (AllianceLanguages)value;
        }
    }
    public FlagAlliance flag;
    public bool applyToJoin;
    public AllianceCreateData Clone()
    {
        AllianceCreateData temp = new AllianceCreateData();

        temp.id = this.id;
        temp.method = this.method;
        temp.allianceName = this.allianceName;
        temp.motto = this.motto;
        temp.applyToJoin = this.applyToJoin;
        temp.language = this.language;
        // Clone needs flag to be set, because it calls Clone on it.
        temp.flag = this.flag.Clone();
        temp.changeName = this.changeName;

        return temp;
    }
}
