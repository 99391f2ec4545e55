// What an alliance of a level may send a member at once.
public class AllianceSendResources
{
	public int pieces;
	public int artifacts;
	public int t;
	public int u;
	public int time;
	public TitanCategory maxQuality;
	public TitanSubCategory maxRarity;
	public ArtifactRarity maxArtifactRarity;
}
