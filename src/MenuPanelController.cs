using UnityEngine;

public abstract class MenuPanelController : MonoBehaviour
{
    public bool initialized;
    public Canvas parentCanvas;

    public bool showUpgradePopup = true;

    private void OnDestroy()
    {
        OnDestroyInternal();
        parentCanvas = null;
    }

    protected abstract void OnDestroyInternal();

    public abstract void Init3D(); //inicializa todo lo que tienen que ver con la 3d
    public abstract void Unload3D();

    public abstract void Init();

    public abstract void UpgradeStarted();

    public abstract void UpgradePreFinished(); //un frame antes de que termine el upgrade

    public abstract void UpgradeFinished();

    public abstract bool HomePressed();

    public abstract void PopupOpened(); ///called when a pop up is open the top

    public abstract void PopupClosed(); //called when a pop up is close from the top

    public abstract void OnExit(); //called when exiting this screen

    public abstract bool CanUpgrade(); //called when player is in this screen to upgrade the building

    public abstract InfoPanelType GetInfoPanelType();
}
