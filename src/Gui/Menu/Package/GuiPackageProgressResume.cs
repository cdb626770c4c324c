/*
 * Resume screen for a saved game. ResetView wires this screen's own success and error callbacks
 * and points the review panel's finish button at resuming play. Through InitButtonsAndLabels, it
 * takes the package id from the saved game data, shows the topic and starts the inherited select
 * flow. After a successful load it preloads card counts and attributions and decides whether the
 * review button is shown. A package id unknown to both the remote and the Quizlet pool deletes
 * save slot 0 and pops the state.
 */
using UnityEngine;
using System;
using MathExtension;

using GameState;
using Core;
using Events;
using Common;
using Gui.PlayerInfo.FinalResult;
using Gui.Quiz.Review;
using Gui.Quiz;
using View;
using Model.Quiz;

namespace Gui.Menu.Package
{
	public class GuiPackageProgressResume : GuiPackageAbstractView
	{
		public UISprite _notFound;
		public UISprite _loading;
		public GuiPackageButton _packageButton;

		public GuiPlayerProgressBar _resetProgress;
		
        public CircularProgress    _loadProgress;
		public UILabel _notFoundLabel;
		public UILabel _loadingLabel;
		public UILabel _labelTopic;
		public UILabel _labelDifficutly;
		public UILabel _labelHighscore;
        public UIButton _reviewButton;

        protected int _currentDiffIndex;
		
		/// <summary>
		/// Hands the inspector sprites to the base links that ResetView needs, and switches to this
		/// screen's resolve-error key.
		/// </summary>
		void Awake()
		{
			_notFoundLink = _notFound;
			_loadingLink = _loading;
			_resolveError = "ui.package.notfounddownload";
		}
		
		public override void ResetView()
		{
			base.ResetView();
			_onLoadSuccess = new VoidVoidDelegate(OnPackageLoadSuccess);
			_onError = new VoidVoidDelegate(OnPackageError);
			
			// Falls back to the last selected button when none is assigned.
			if (_packageButton == null)
			{
				_packageButton = GuiPackageButton._last;
			}

			GuiReviewPanel rev = GameState.GameStateStack.State.PackageReview._uiPanels[0].GetComponent<GuiReviewPanel>();
			rev._onFinishButtonPressed = OnPlayButtonPressed;
			
			InitButtonsAndLabels();
		}
		
		protected void InitPackageLoadSuccess()
		{
            //preload card counts for all difficulties
            MasterManager.Quiz.PreloadCardCountAndAttributions(_packageButton._packageId);

			_resetProgress.OnEnable();
			
			UpdateReviewKnowledge();
		}
		
		private void OnPackageLoadSuccess()
		{
			InitPackageLoadSuccess();
			ShowLoading(false);
		}
		
		/// <summary>
		/// Stops every coroutine running on this view, including an unfinished load, pops the
		/// state, and re-enables the button that the error path disabled.
		/// </summary>
		private void OnPackageError()
		{
			StopAllCoroutines();
			Game.Instance.OnEscapeBackPopState();
			
			if (_packageButton != null)
			{
				_packageButton.IsEnabled(true);
			}
		}
		
		protected override void ShowNotFoundMessageDisableButton(GuiPackageButton packageButton, string message)
		{
			_notFoundLabel.text = message;
			ShowNotFoundDisableButton(packageButton);
		}
		
		/// <summary>
		/// Setting the progress to 0 after the text means every call resets the circular indicator,
		/// including the call at the start of the disk load.
		/// </summary>
		protected 	override void ShowLoading(string message)
        {
			_loadingLabel.text = message;
			ShowLoading(true);
			SetProgress(0f);
		}
		
		protected override void SetProgress(float value)
		{
			_loadProgress.Progress = value;
		}
		
		protected virtual void InitButtonsAndLabels()
		{
			InitPackageButton();
			InitScoreAndHeader();
		}
		
		private void InitPackageButton()
		{
			string packageID = MasterManager.GameData.PackageID;
			_packageButton._packageId = packageID;
			
			_currentDiffIndex = Game.Instance._settings._difficultyIndex;
			if (QuizRemotePackagePool.IsValidPackage(packageID))
			{
				string name = MasterManager.Packages.RemotePackagePool.GetPackage(packageID);
				_labelTopic.text = name;
			}
			else if (QuizQuizletPackagePool.IsValidPackage(packageID))
			{
				string name = MasterManager.Packages.QuizletPackagePool.GetPackage(packageID);
				_labelTopic.text = name;
			}
			else	//we tried to open a saved package, which no longer exists -> remove save game
			{
				int index = 0;
				MasterManager.GameData.DeleteSaveGame(index);
                
				// Returns before SelectPackage, so no load starts for the missing package.
				Game.Instance.OnEscapeBackPopState();
				
				return;
			}
            
			MasterManager.Quiz.FalsifyLoadedPackageID();
			
			SelectPackage(_packageButton);
		}

		protected void InitScoreAndHeader()
		{
			UpdateDifficultyLabel();
			
			UpdateScoreLabel();
			
			UpdateReviewKnowledge();
		}
		
		protected void UpdateDifficultyLabel()
		{
			_labelDifficutly.text = Localization.Get( Game.Instance._settings._difficultySettings[_currentDiffIndex]._name );
		}
		
		protected void UpdateScoreLabel()
		{	
			_labelHighscore.text = MasterManager.Packages.GetPackageScore(_packageButton._packageId, _currentDiffIndex).ToString();
		}
		
		/// <summary>
		/// The review button appears only when progress is above zero, and never for a difficulty
		/// flagged as trivia.
		/// </summary>
		protected void UpdateReviewKnowledge()
		{
			if (_reviewButton != null)
			{
				//show review button only if there is some progress
				int progress = MasterManager.Packages.GetPackageProgress(_packageButton._packageId);
				
				if (Game.Instance._settings._difficultySettings[_currentDiffIndex]._trivia)
				{
					progress = 0;
				} //dont display in trivia mode
				
				_reviewButton.gameObject.SetActive((progress > 0));
			}
		}
		
		private void SwitchToReviewKnowledge()
		{
            Game.GetGameStateStack.PushState(GameState.GameStateStack.State.PackageReview);
		}
		
		/// <summary>
		/// Swaps the success callback so the review state is pushed once the package is in memory.
		/// UIButton.current is pointed at the package button because the parameterless
		/// SelectPackage reads it, and _last is restored afterwards because SelectPackage
		/// overwrites it.
		/// </summary>
		public void OnReviewButtonPressed()
		{
			_onLoadSuccess = new VoidVoidDelegate(SwitchToReviewKnowledge);
//load package first, then switch gamestate
			UIButton.current = _packageButton.GetComponent<UIButton>();
			GuiPackageButton lastpkg = GuiPackageButton._last;
			SelectPackage();
			GuiPackageButton._last = lastpkg;
		}
		
		public void OnPlayButtonPressed()
		{
			Game.Instance.OnStartResumeGame();
		}
	}
}
