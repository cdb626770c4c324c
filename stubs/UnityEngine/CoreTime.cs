// Stand-in for the Unity engine's Time, Screen and SystemInfo (UnityEngine): frame time from the host's steps, a fixed screen, plain machine facts.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        private static double _unscaledTime;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time
        {
            get { return (float)_time; }
        }

        public static float unscaledTime
        {
            get { return (float)_unscaledTime; }
        }

        // The sum of the host's steps, so that waits measured with it are reproducible.
        public static float realtimeSinceStartup
        {
            get { return (float)_unscaledTime; }
        }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            _time += deltaTime;
            _unscaledTime += step;
        }

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    // A fixed landscape screen; the host may change it with SetResolution.
    public static class Screen
    {
        public static int width { get; private set; } = 1280;

        public static int height { get; private set; } = 720;

        public static float dpi { get; set; } = 160f;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, true);
        }
    }

    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3,
    }

    public enum NPOTSupport
    {
        None = 0,
        Restricted = 1,
        Full = 2,
    }

    // What the .NET runtime knows of this machine; no graphics device, so those are plain placeholders.
    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string processorType
        {
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;

        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "Null";
        public static int graphicsMemorySize => 1024;
        public static int graphicsPixelFillrate => -1;
        public static int graphicsShaderLevel => 30;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static int supportedRenderTargetCount => 1;
        public static bool supports3DTextures => true;
        public static bool supportsComputeShaders => false;
        public static bool supportsImageEffects => true;
        public static bool supportsInstancing => false;
        public static bool supportsRenderTextures => true;
        public static bool supportsRenderToCubemap => true;
        public static bool supportsShadows => true;
        public static bool supportsSparseTextures => false;
        public static bool supportsStencil => true;
    }
}
