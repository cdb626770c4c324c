using UnityEngine;

namespace View.Camera
{
    /// <summary>
    /// The camera setup a game starts with: _current (a CameraSettingData) is copied into the
    /// GameCamera by Apply.
    /// </summary>
    [System.Serializable]
    public class CameraSettings
    {
        public CameraSettingData _current;

        /// <summary>Copies offset, clip offsets, visibility distance, rotation and size.</summary>
        public static void Apply(GameCamera camera, CameraSettingData data)
        {
            camera._offset = data._offset;
            camera._nearClipOffset = data._nearClipOffset;
            camera._farClipOffset = data._farClipOffset;
            camera._visibilityMapDistance = data._visibilityMapDistance;
            camera.transform.rotation = Quaternion.Euler(data._eulerRotation);
            UnityEngine.Camera view = camera.GetComponent<UnityEngine.Camera>();
            if (view != null && data._size > 0)
            {
                view.orthographicSize = data._size;
            }
        }
    }
}
