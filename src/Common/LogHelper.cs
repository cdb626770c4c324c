/*
 * Writes start-up and device details to the on-screen message log and sends a coarse memory
 * profile to analytics. LogStartTime and LogDeviceInfo each open with a separator line, then log
 * their fields one message per line; LogDeviceInfo ends by rounding memory sizes and calling
 * Common.Analytics.CustomEvent with a "memory" event.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Common.QRDebug;

namespace Common
{
	public static class LogHelper
	{
		
		public static void LogStartTime()
		{
			// Byte order shown as eight hex digits: "00000001" on little-endian hardware,
			// "00000000" otherwise.
			int isSmallEndian = BitConverter.IsLittleEndian ? 1 : 0;
			string endianHex = isSmallEndian.ToString("X8");
			
			ScreenMessageQueue.LogLine ();
			// Uses the local clock in the current culture's format.
			ScreenMessageQueue.LogMessage("Application: start @ "+System.DateTime.Now+" ("+endianHex+")");
		}

		public static void ClearLog()
		{
			ScreenMessageQueue.ClearLog();
		}
		
		public static void LogDeviceInfo()
		{
			ScreenMessageQueue.LogLine ();
			ScreenMessageQueue.LogMessage("Device Info");
			ScreenMessageQueue.LogMessage("   Model:"+SystemInfo.deviceModel);
			ScreenMessageQueue.LogMessage("   Name:"+SystemInfo.deviceName);
			ScreenMessageQueue.LogMessage("   Type:"+SystemInfo.deviceType);
			ScreenMessageQueue.LogMessage("   Gyroscope:"+SystemInfo.supportsGyroscope);
			ScreenMessageQueue.LogMessage("   Accelerometer:"+SystemInfo.supportsAccelerometer);
			ScreenMessageQueue.LogMessage("   LocationService:"+SystemInfo.supportsLocationService);			
			ScreenMessageQueue.LogMessage("   Vibration:"+SystemInfo.supportsVibration);
			ScreenMessageQueue.LogMessage("   MemorySize:"+SystemInfo.systemMemorySize);
			ScreenMessageQueue.LogMessage("   processorCount:"+SystemInfo.processorCount);
			ScreenMessageQueue.LogMessage("   processorType:"+SystemInfo.processorType);
			ScreenMessageQueue.LogMessage("   OS:"+SystemInfo.operatingSystem);
			
			ScreenMessageQueue.LogMessage("Graphics Device Info");
			ScreenMessageQueue.LogMessage("   ID:"+SystemInfo.graphicsDeviceID);
			ScreenMessageQueue.LogMessage("   Name:"+SystemInfo.graphicsDeviceName);
			ScreenMessageQueue.LogMessage("   Vendor:"+SystemInfo.graphicsDeviceVendor);
			ScreenMessageQueue.LogMessage("   VendorID:"+SystemInfo.graphicsDeviceVendorID);
			ScreenMessageQueue.LogMessage("   Version:"+SystemInfo.graphicsDeviceVersion);
			ScreenMessageQueue.LogMessage("   MemorySize:"+SystemInfo.graphicsMemorySize);
			ScreenMessageQueue.LogMessage("   PixelFillrate:"+SystemInfo.graphicsPixelFillrate);
			ScreenMessageQueue.LogMessage("   ShaderLevel:"+SystemInfo.graphicsShaderLevel);
			ScreenMessageQueue.LogMessage("   Non-PowerOf2Support:"+SystemInfo.npotSupport);
			ScreenMessageQueue.LogMessage("   RenderTargetCount:"+SystemInfo.supportedRenderTargetCount);
			ScreenMessageQueue.LogMessage("   3DTextures:"+SystemInfo.supports3DTextures);
			ScreenMessageQueue.LogMessage("   ComputeShaders:"+SystemInfo.supportsComputeShaders);
			ScreenMessageQueue.LogMessage("   ImageEffects:"+SystemInfo.supportsImageEffects);
			ScreenMessageQueue.LogMessage("   Instancing:"+SystemInfo.supportsInstancing);
			ScreenMessageQueue.LogMessage("   RenderTextures:"+SystemInfo.supportsRenderTextures);
			ScreenMessageQueue.LogMessage("   RenderToCubemap:"+SystemInfo.supportsRenderToCubemap);
			ScreenMessageQueue.LogMessage("   Shadows:"+SystemInfo.supportsShadows);
			ScreenMessageQueue.LogMessage("   SparseTextures:"+SystemInfo.supportsSparseTextures);
			ScreenMessageQueue.LogMessage("   Stencil:"+SystemInfo.supportsStencil);
			
			
			
			// Integer division then multiplication rounds down to a multiple of 10 MB, e.g. 3891
			// becomes 3890, so nearby sizes fall into one bucket.
			int gpu = SystemInfo.graphicsMemorySize/10;
			gpu = gpu*10;
			int cpu = SystemInfo.systemMemorySize/10;
			cpu = cpu*10;
			
			string gpuStr = "gpu_"+gpu;
			string cpuStr = "cpu_"+cpu;
			string osStr = "<os>";
			osStr = "android";
			osStr+="_v_";
			string eventName = "memory";
			Dictionary<string, object> eventData = new Dictionary<string, object>();
			// The prefix is added twice, so GPU reads e.g. "gpugpu_3890" and CPU "cpucpu_7980".
			eventData.Add("GPU", "gpu"+gpuStr);
			eventData.Add("CPU", "cpu"+cpuStr);
			// Version is "android_v_" followed by VersionNumber.BuildVersion(true), regardless of
			// the running platform.
			eventData.Add("Version", osStr+VersionNumber.BuildVersion(true));
			// Sends one event per call; the returned result is not checked.
			Common.Analytics.CustomEvent(eventName, eventData);
		}
	}
}
