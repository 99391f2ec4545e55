/*
 * Holds one war's number, step and display day.
 */
using UnityEngine;

public class AllianceWar
{
	public int war;
	public int step;
	public int day;
}
