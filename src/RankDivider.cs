/*
 * Rebuilds a row of level dividers across this rect for the titan's current rank. Each level's
 * marker sits where its XP threshold falls within the rank's XP range.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankDivider : MonoBehaviour 
{
    public GameObject dividerPrefab;

    void OnDestroy()
    {
        dividerPrefab = null;
    }

	public void Init(Titan titan)
	{
		foreach (Transform t in transform)
		{
			// Destroy is deferred to the end of the frame, so the old children still exist while
			// the new ones are added.
			Destroy(t.gameObject);
		}
		RectTransform rect = GetComponent<RectTransform>();
		float width = rect.sizeDelta.x;
		float halfWidth = width / 2;

		float padding = width * 0.1f;

		int minLvl;
		int maxLvl;

		float minValue;
		float maxValue;

		Utils.GetRankXP(titan.rank, out minLvl, out maxLvl, out minValue, out maxValue);
		
		for(int i = minLvl; i <= maxLvl; i++)
		{
			GameObject div = ObjectsInstantiator.LoadObject(dividerPrefab);
			div.transform.SetParent(transform);
			div.transform.localScale = Vector3.one;
			div.transform.localRotation = Quaternion.identity;
			uint currentXp = (uint)(i != 1 ? GameDataManager.Instance.objFuse["level2xp"].AsObject[(i - 1).ToString()].asUInt : 0);

			// Markers span the width minus 10% padding on each side; width 200 gives -80 to 80,
			// and an XP halfway between minValue and maxValue lands at 0.
			float posX = Mathf.Lerp(-halfWidth + padding, halfWidth - padding, Mathf.InverseLerp(minValue, maxValue, currentXp));

			div.GetComponent<RectTransform>().anchoredPosition = new Vector3(posX, 0);
			div.GetComponent<RankDividerElement>().Init(i);
		}
	}
}
