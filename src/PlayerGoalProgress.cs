/// <summary>
/// Holds a single progress amount, set once through the constructor.
/// </summary>
public class PlayerGoalProgress {
	public int amount;

	public PlayerGoalProgress (int aAmount) {
		this.amount = aAmount;
	}
}
