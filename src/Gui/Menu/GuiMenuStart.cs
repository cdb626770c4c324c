/*
 * Resume button control for the start menu. The button is hidden whenever the menu is enabled or
 * disabled, and OnCheckResume shows it only when save slot 0 is ready and its package file exists
 * locally. Pressing it records the pressed package button before resuming.
 */
using Core;
using UnityEngine;

namespace Gui.Menu
{
	public class GuiMenuStart : MonoBehaviour
	{
		public GameObject _resumeGame;
		
		private void OnEnable()
		{
			_resumeGame.SetActive(false);
		}
		
		private void OnDisable()
		{
			_resumeGame.SetActive(false);
		}

		public void OnCheckResume()
		{
			int slot			= 0;
			bool save			= MasterManager.GameData.CheckGameSlotReady(slot);
			string packageID	= MasterManager.GameData.GetGameSlotPackageID(slot);
			save				= (save && Model.Quiz.QuizPackageManager.CheckFileExistsLocally(packageID));
			_resumeGame.SetActive(save);
		}

		public void OnResumePressed()
		{
			Package.GuiPackageButton._last	= UIButton.current.GetComponent<Package.GuiPackageButton>();
			Game.Instance.OnMenuResumeGame();
		}
	}
}
