/// <summary>
/// Holds player fields that the alliance screens fill from server replies.
/// </summary>
public class AlliancePlayer
{
    public string id;
    public string mapHash;
    public string dataHash;
    public string playerName;
    public int rank;
    public int icon;
    public int power;
    public int alliance;
}
