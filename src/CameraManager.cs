/*
 * Lazily created plain singleton, not a component, holding the UI and scene camera references that
 * callers set by CameraType; any other type value is ignored.
 */
using UnityEngine;

public class CameraManager
{
    private static CameraManager _instance;
    public Camera mainUICamera;
    public Camera sceneCamera;
    
    public static CameraManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new CameraManager();
            return _instance;
        }
    }

    public void SetCamera(Camera camera, CameraType type)
    {
        if(type == CameraType.UI)
            mainUICamera = camera;
        else if(type == CameraType.SCENE)
            sceneCamera = camera;
    }
}
