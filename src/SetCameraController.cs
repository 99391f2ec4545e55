/*
 * Registers this object's Camera with CameraManager under cameraType when the object starts.
 */
using UnityEngine;

public class SetCameraController : MonoBehaviour
{
    public CameraType cameraType;

    void Start()
    {
        CameraManager.Instance.SetCamera(GetComponent<Camera>(), cameraType);
    }
}
