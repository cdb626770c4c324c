// Stand-in for NGUI's UICamera: marks the camera that shows the interface.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>The interface camera: Camera.main here.</summary>
    public static Camera mainCamera
    {
        get { return Camera.main; }
    }
}
