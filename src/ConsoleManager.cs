/*
 * Keeps the live console as instance, along with the command rows that initConsole stores.
 */
using System.Collections;
using UnityEngine;

// The cheat console of the CheatsConsole scene: holds the commands InitConsole prepares.
public class ConsoleManager : MonoBehaviour
{
	public delegate void CallBackFunction();

	public static ConsoleManager instance;

	private ArrayList _commands;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// A newer console that has already taken instance keeps it.
		if (instance == this)
		{
			instance = null;
		}
	}

	public static void prepareCommand(ArrayList list, string name, object pointer, string type, CallBackFunction callBack, string mode, string password)
	{
		// Each row keeps the order name, pointer, type, callback, mode, password.
		list.Add(new object[] { name, pointer, type, callBack, mode, password });
	}

	public void initConsole(ArrayList commands)
	{
		_commands = commands;
	}
}
