/*
 * Serializable sprite reference that returns its assigned sprite or, if unassigned or destroyed,
 * loads it by uri; Sprite passes true and SpriteDirect false to LoadFromAtlasOrDirect.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

[Serializable]
public class SpriteHolder : ObjectHolder< Sprite >
{
	public string loadName;
	public string searchName;

	public Sprite Sprite
	{
		get
		{
			if ( obj == null || obj.Equals( null ) )
			{
				return GenericSingleton<CachingLoader>.Instance.LoadFromAtlasOrDirect( uri, true );
			}
			return obj;
		}
	}
	public Sprite SpriteDirect
	{
		get
		{
			if ( obj == null || obj.Equals( null ) )
			{
				return GenericSingleton<CachingLoader>.Instance.LoadFromAtlasOrDirect( uri, false );
			}
			return obj;
		}
	}
}
