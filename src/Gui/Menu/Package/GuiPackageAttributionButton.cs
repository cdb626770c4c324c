/*
 * Shows its own game object only when the current quiz has preloaded attribution lines, and pushes
 * the attribution state when pressed.
 */
using UnityEngine;
using Core;
using Gui;
using Model.Quiz;

namespace Gui.Menu.Package
{
	public class GuiPackageAttributionButton : MonoBehaviour
	{
		
		void OnEnable()
		{
			bool hasAttributions = (MasterManager.Quiz.AttributionPreloaded.Count > 0);
			NGUITools.SetActive(gameObject, hasAttributions);
		}
		
		public void Reset()
		{
			OnEnable();
		}
		
		public void OnAttributionPressed()
		{
			Game.GetGameStateStack.PushState(GameState.GameStateStack.State.PackageAttribution);
		}
	}
}
