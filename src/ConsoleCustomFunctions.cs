using UnityEngine;

/// <summary>
/// This script is only used and attached in the CheatsConsole scene. 
/// Use it to call custom functions that are not coded on a game Script attached in the scene but defined on some script attached to here
/// </summary>
public class ConsoleCustomFunctions : MonoBehaviour {

    public ConsoleManager.CallBackFunction voidCallBack;

    public static ConsoleCustomFunctions instance;

    void OnDestroy(){
        voidCallBack = null;
        if (instance == this){
            instance = null;
        }
    }

    void Awake(){
        instance = this;
        voidCallBack = empty;
    }

    public void empty(){

    }
}
