// Stand-in for NGUI's UICamera: marks the camera that shows the interface.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static Camera mMainCamera;

    /// <summary>The interface camera: the one set here, else Camera.main.</summary>
    public static Camera mainCamera
    {
        get { return mMainCamera != null ? mMainCamera : Camera.main; }
        set { mMainCamera = value; }
    }
}
