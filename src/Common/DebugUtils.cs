/*
 * Checks that run only in builds where DEBUG is defined.
 */
using UnityEngine;
using System;
using Common.QRDebug;
using System.Diagnostics;

namespace Common
{
	public class DebugUtils 
	{
		/// <summary>
		/// With Conditional, calls are removed and their arguments not evaluated when DEBUG is
		/// undefined.
		/// </summary>
		[Conditional("DEBUG")]
		public static void Assert(bool condition)
		{
			
		}

		[Conditional("DEBUG")]
		public static void Assert(bool condition, string info)
		{
			// A failed check throws, ending the caller's current operation.
			if(!condition) throw new Exception(info+"\n");
		}	
		
		[Conditional("DEBUG")]
		public static void Warning(bool condition, string info)
		{
			// Unlike Assert, a failed check only logs a message and execution continues.
			if(!condition) ScreenMessageQueue.LogMessage(info+"\n");
		}
	}
}
