/*
 * Resolves an ambiguous tap through a single scene-wide instance: Awake registers it, OnDestroy
 * clears it only while it is still the registered one, and the lookup casts a ray through the tap
 * point, returning the sender unless several colliders are hit.
 */
using UnityEngine;

public class EventBattleManager : MonoBehaviour
{
	public static EventBattleManager instance;

    private void OnDestroy()
    {
        // Clearing only when this is still the registered instance keeps a newer instance's
        // registration intact.
        if (instance == this)
        {
            instance = null;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public GameObject getTheClossetsObjectInThisScreenPosition(Vector2 tapPoint, GameObject sender)
    {
        Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay(tapPoint);
        int layerMask = -5633;
        RaycastHit[] allHitInfo = Physics.RaycastAll(ray, 100, layerMask);
        if (allHitInfo.Length == 1 || allHitInfo.Length == 0)
        {
            return sender;
        }
        else
        {
            // Starting value caps the search, so a parent projecting 7777 pixels or more from the
            // tap is never picked.
            float shortestDist = 7777;
            GameObject gotClossestObject = null;
            if (allHitInfo.Length > 1)
            {
                foreach (RaycastHit hitInfo in allHitInfo)
                {
                    if (hitInfo.collider.transform.parent != null)
                    {
                        float dist = Vector2.Distance(Camera.main.WorldToScreenPoint(hitInfo.collider.transform.parent.position), tapPoint);
                        if (dist < shortestDist)
                        {
                            shortestDist = dist;
                            gotClossestObject = hitInfo.collider.gameObject;
                        }
                    }
                }
            }
            // Null when every hit collider lacks a parent.
            return gotClossestObject;
        }
    }
}
