// The alliance and alliance-war rules of the config files (GameDataManager.LoadAlliance).
public class AllianceData
{
	/// <summary>
	/// A whole array of costs; nothing here fixes its length.
	/// </summary>
	public int[] editAllianceCost;
	public bool warsEnabled;
	public ObmelorDictionary<int, AllianceLevelUpRequirments> levelUpRequirments;
	public ObmelorDictionary<int, AllianceSendResources> sendResources;
	public ObmelorDictionary<int, AllianceRanksData> ranks;
	public ObmelorDictionary<int, AllianceWarsSteps> warsSteps;
	/// <summary>
	/// Two levels of int keys: a lookup needs an outer key and then an inner key.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<int, AllianceWarsRewardsData>> warRewards;
	/// <summary>
	/// Has the same two-key shape as warRewards, but holds attack and defend counts.
	/// </summary>
	public ObmelorDictionary<int, ObmelorDictionary<int, AllianceAttacksDefends>> attacksDefends;
	public int attacksReloadTime;
	public int warsMarginTime;
	public int updateTime;
	public int attackingTime;
	public int editingTime;
	public int flagsPerMinute;
	/// <summary>
	/// A table from int keys to defense building data.
	/// </summary>
	public ObmelorDictionary<int, DefenseBuildingData> defenseBuildingData;
	public ObmelorDictionary<int, ForgeResources> joinWarCosts;
}
