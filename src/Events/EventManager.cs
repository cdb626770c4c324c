/*
 * Holds an empty event-argument type and a helper that invokes a delegate only when one is
 * assigned.
 */
using UnityEngine;

namespace Events
{
	public class CombatEventArgs
	{
	}
	
	public class Helper
	{
		public static void InvokeIfExists(VoidVoidDelegate function)
		{
			if(function != null)
				function();
		}
	}
}
