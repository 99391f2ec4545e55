using System.Collections;
using UnityEngine;

// Plays a battle object's animations. With no animation clips to run, each animation's hit event
// (the BattleComponent method that the clip would call) is sent once the clip's time has passed.
public class TitansAnimationBase : MonoBehaviour
{
	protected const float HitTime = 0.3f;

	public int currentAnimation;
	public float currentSpeed = 1f;
	private bool _blocked;

	public void blockAnims()
	{
		_blocked = true;
	}

	public void unBlockAnims()
	{
		_blocked = false;
	}

	public void PlayDie()
	{
		StopAllCoroutines();
		currentAnimation = -1;
		_blocked = true;
	}

	public void playAnimation(int id, float speed = 1f)
	{
		if (_blocked)
			return;
		currentAnimation = id;
		currentSpeed = speed;
		string hitEvent = GetHitEvent(id);
		if (hitEvent != null)
			StartCoroutine(SendHit(hitEvent, HitTime / (speed > 0f ? speed : 1f)));
	}

	public void playIdle()
	{
		playAnimation(0, 1f);
	}

	protected virtual string GetHitEvent(int id)
	{
		return null;
	}

	private IEnumerator SendHit(string hitEvent, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (hitEvent == "shootLaserBeam")
			SendMessage("StartEnergyConcetration", SendMessageOptions.DontRequireReceiver);
		SendMessage(hitEvent, SendMessageOptions.DontRequireReceiver);
	}
}
