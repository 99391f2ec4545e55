/*
 * Holds a selected game object with its battle, stats, id, transform and movement components, each
 * looked up once in the constructor.
 */
using UnityEngine;

public class SelectedTitan
{
    public GameObject obj;
    public BattleComponent battleComponent;
	public StatsControl statsControl;
	public ObjectID objectId;
	public Transform transform;
	public MoveAndSelectComponent moveAndSelectComponent;
	
	public SelectedTitan(GameObject pObj)
	{
		obj = pObj;
		battleComponent = pObj.GetComponent<BattleComponent>();
		statsControl = pObj.GetComponent<StatsControl>();
		objectId = pObj.GetComponent<ObjectID>();
		transform = pObj.GetComponent<Transform>();
		moveAndSelectComponent = pObj.GetComponent<MoveAndSelectComponent>();
	}
}
