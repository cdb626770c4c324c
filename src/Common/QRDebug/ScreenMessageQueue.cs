/*
 * Declares the static logging entry points used across the program, from single messages and
 * exceptions to separators and queue clearing; every body is empty, so calls return without
 * output.
 */
using UnityEngine;
using System;
using Common;

namespace Common.QRDebug
{
	public class ScreenMessageQueue : MonoBehaviour
	{
		public static void CatchException()
		{
		}
		
		public static void AddMessageToQueue(string msg)
		{
		}
		
		public static void AppendMessageToQueue(string msg)
		{
		}
		
		
		public static void LogMessage (string message)
		{
		}
		
		public static void LogException (Exception exception)
		{
		}
		
		public static void LogLine ()
		{
		}
		
		public static void FinishLog ()
		{
		}
		
		public static void ClearLog ()
		{
		}
		
		public static void ClearMessageQueue ()
		{
		}
		
		
	}
}
