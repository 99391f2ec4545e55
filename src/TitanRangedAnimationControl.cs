/// <summary>
/// Maps a ranged titan's animation ids to the hit event that TitansAnimationBase sends once the
/// clip's time has passed.
/// </summary>
public class TitanRangedAnimationControl : TitansAnimationBase
{
	public const int FIGHT_LEFT_SHOT_ANIM = 2;
	public const int FIGHT_RIGHT_SHOT_ANIM = 3;
	public const int FIGHT_SKILL_ANIM_ID = 4;
	public const int FIGHT_LASER_SKILL_ANIM_ID = 5;
	public const int FIGHT_PROTECTION_ANIM_ID = 7;

	protected override string GetHitEvent(int id)
	{
		switch (id)
		{
			case FIGHT_LEFT_SHOT_ANIM:
				return "shootLeftRanged";
			case FIGHT_RIGHT_SHOT_ANIM:
				return "shootRightRanged";
			case FIGHT_SKILL_ANIM_ID:
				return "ShootMissleRain";
			// For this event the base also sends StartEnergyConcetration just before it.
			case FIGHT_LASER_SKILL_ANIM_ID:
				return "shootLaserBeam";
		}
		// Protection 7 and idle 0 have no case, so they send nothing.
		return null;
	}
}
