/*
 * A lazily created helper that caches Camera.main and searches the main camera's URP camera stack
 * for a camera tagged UICamera. It logs an error and returns null when no such camera is found.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class CameraGetter : MonoBehaviour
{
    private Camera mainCamera;

    private static CameraGetter _instance;
    public static CameraGetter Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("CameraGetter").AddComponent<CameraGetter>();
            }
            return _instance;
        }
    }

    public Camera GetMainCamera()
    {
        if (mainCamera == null)
        {
            // The lookup runs again whenever the cache is null, including after the cached camera
            // has been destroyed.
            mainCamera = Camera.main;
        }
        return mainCamera;
    }

    public Camera GetUICamera()
    {
        foreach (var camera in CameraExtensions.GetUniversalAdditionalCameraData(Camera.main).cameraStack)
        {
            if (camera.tag == "UICamera")
            {
                return camera;
            }
        }
        
        Debug.LogError("UICameraが見つかりませんでした。");
        return null;
    }
}
