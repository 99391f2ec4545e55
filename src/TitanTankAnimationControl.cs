/// <summary>
/// Maps a tank titan's animation ids to the hit event sent after the clip's time, scaled by the
/// playing speed.
/// </summary>
public class TitanTankAnimationControl : TitansAnimationBase
{
	public const int FIGHT_SHOT_ANIM_LEFT = 2;
	public const int FIGHT_SHOT_ANIM_RIGHT = 3;
	public const int FIGHT_MELEE_ANIM_LEFT = 4;
	public const int FIGHT_MELEE_ANIM_RIGHT = 5;
	public const int FIGHT_SKILL_ANIM_ID = 6;
	public const int FIGHT_SKILL_CHARGE_START_ANIM_ID = 7;
	public const int FIGHT_REVEAL_ANIM_ID = 9;
	public const int FIGHT_TAUNT_ANIM_ID = 10;
	public const int FIGHT_CLONE_ANIM_ID = 11;
	public const int FIGHT_SACRIFIZE_ANIM_ID = 12;

	protected override string GetHitEvent(int id)
	{
		switch (id)
		{
			case FIGHT_SHOT_ANIM_LEFT:
				return "shootLeftRanged";
			case FIGHT_SHOT_ANIM_RIGHT:
				return "shootRightRanged";
			case FIGHT_MELEE_ANIM_LEFT:
			case FIGHT_MELEE_ANIM_RIGHT:
				return "attackMeleeFromAnimation";
			// Sent after HitTime divided by speed: 0.3 s at speed 1, 0.15 s at speed 2.
			case FIGHT_SKILL_CHARGE_START_ANIM_ID:
				return "finishChargeSkill";
		}
		// Ids 6, 9, 10, 11 and 12 have no case and send no hit event.
		return null;
	}
}
