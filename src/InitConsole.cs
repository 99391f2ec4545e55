/*
 * On Start, collects console command definitions into one list and hands that list to the console
 * manager.
 */
using System.Collections;
using UnityEngine;

public class InitConsole : MonoBehaviour {
    void Start() {
        initConsoleCommands();
    }
    void initConsoleCommands()
    {
        ArrayList list = new ArrayList();

        // The getter and setter lambdas give the command live access to the static time limit, not
        // a copy.
        ConsoleManager.prepareCommand(list, "timer", new Pointer<float>(() => { return GlobalVariables.TIME_TO_LOOSE;}, x => { GlobalVariables.TIME_TO_LOOSE = x;}), "float", ConsoleCustomFunctions.instance.voidCallBack, "onlyValue", "no_password");
                 

        ConsoleManager.instance.initConsole(list);
    }
}
