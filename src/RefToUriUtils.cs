/*
 * Sprite access helpers that resolve holders through the shared CachingLoader, a StringBuilder
 * reset and a prefab data fetch; when CollectAccessLog is on, each holder access logs its uri and
 * stack trace, and the loader is asked to collect logs too.
 */
using System.Text;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class RefToUriUtils
{
	public const string SectionFormat = "GS_{0}";

	private const string NullObject = "NULL";
	private const string LogFormat = "Uri: {0} \n\n Stack: {1}\n\n\n";
	public static bool CollectAccessLog = false;

	public static SimpleLogger logger = new SimpleLogger();

	public static Sprite GetSprite( this SpriteHolder holder )
	{
		if ( CollectAccessLog )
			logger.AddToLogFormat( LogFormat, holder == null ? NullObject : holder.uri, Environment.StackTrace );
		return GenericSingleton<CachingLoader>.Instance.Load<Sprite>( holder.uri, holder.loadName, holder.searchName, CollectAccessLog ? ECachingLoaderOptions.CollectLogs : ECachingLoaderOptions.None );
	}
	
	public static Sprite GetSprite( this Sprite holder )
	{
		return holder;
	}

	public static void Clear( this StringBuilder value )
	{
		value.Length = 0;
		// Dropping capacity to zero also releases the buffer, not just the text.
		value.Capacity = 0;
	}

	public static T GetData< T, K >( string uri ) where K : IDataHoldable< T >
	{
		// Loads the prefab at uri from Resources and returns the Data of its K component.
		return Resources.Load< GameObject >( uri ).GetComponent< K >().Data;
	}
}
