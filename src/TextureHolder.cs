/*
 * Serializable texture reference that loads by uri through CachingLoader when unassigned or
 * destroyed.
 */
using System;
using UnityEngine;

[Serializable]
public class TextureHolder : ObjectHolder< Texture2D >
{
	public Texture2D Texture {
		get {
			if ( obj == null || obj.Equals( null ) )
			{
				return GenericSingleton<CachingLoader>.Instance.Load< Texture2D >( uri );
			}
			return obj;
		}
	}
}
