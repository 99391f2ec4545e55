using System.Collections.Generic;
using UnityEngine;

// Holds the battle's titan AIs (each one adds itself) and lets them all fight on their own.
public class AutofightAIManager : MonoBehaviour
{
	public static AutofightAIManager instance;

	public List<TitanAIBase> aiControllers = new List<TitanAIBase>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void Enable()
	{
		foreach (TitanAIBase ai in aiControllers)
		{
			if (ai != null)
				ai.enabled = true;
		}
	}
}
