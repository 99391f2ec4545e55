/*
 * Holds a global static Test flag, false by default.
 */
using UnityEngine;

public class Testers
{	
	public static bool Test = false;
}
