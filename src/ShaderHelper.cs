/*
 * RenewShaders takes a GameObject and does no work with it.
 */
using UnityEngine;

public static class ShaderHelper
{
	public static void RenewShaders(GameObject o)
	{
	}
}
