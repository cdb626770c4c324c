// Stand-in for the Unity engine's Time, Screen and SystemInfo (UnityEngine): frame time from the host's steps, a fixed 1280x720 screen, plain machine facts.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;

        public static float deltaTime { get; private set; }

        // Nothing scales time, so this is deltaTime.
        public static float unscaledDeltaTime
        {
            get { return deltaTime; }
        }

        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            // The step is used as given; Unity caps deltaTime at Time.maximumDeltaTime.
            deltaTime = step;
            _time += step;
        }

        internal static void Reset()
        {
            _time = 0;
            deltaTime = 0f;
            frameCount = 0;
        }
    }

    // A fixed landscape screen.
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    public enum DeviceType
    {
        Desktop = 3,
    }

    public enum NPOTSupport
    {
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
            // The process architecture name (such as X64), where Unity gives the processor's model
            // name.
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        // In megabytes.
        public static int systemMemorySize
        {
            // Memory the .NET garbage collector may use, which a process limit can set below the
            // installed memory Unity reports.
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
