/// <summary>
/// Tower animations: the parameterless playAnimation plays the intro, and GetHitEvent gives
/// shootLeftRanged or shootRightRanged for the two attack ids and null for any other.
/// </summary>
public class DefensesAnimationControl : TitansAnimationBase
{
	public const int TOWER_INTRO_ANIM = 1;
	public const int TOWER_ATTACK_LEFT_ANIM = 2;
	public const int TOWER_ATTACK_RIGHT_ANIM = 3;

	public void playAnimation()
	{
		playAnimation(TOWER_INTRO_ANIM);
	}

	protected override string GetHitEvent(int id)
	{
		switch (id)
		{
			case TOWER_ATTACK_LEFT_ANIM:
				return "shootLeftRanged";
			case TOWER_ATTACK_RIGHT_ANIM:
				return "shootRightRanged";
		}
		return null;
	}
}
