/*
 * Package detail screen shown before play. It shows the topic from the last selected button and
 * lets the player cycle through difficulties with wraparound, refreshing the score, difficulty,
 * ranking and review controls each time. On play, it stores the chosen difficulty both globally
 * and per package before starting the inherited load. A finished download refreshes card counts
 * and the attribution button, while load errors run no callback.
 */
using System;
using UnityEngine;
using Core;
using Events;

namespace Gui.Menu.Package
{
    public class GuiPackageSelectProgressStartView : GuiPackageProgressResume
    {
		public GuiRankingButton _rankingButton;
		public GuiPackageAttributionButton _attributionButton;

        public GuiPackageSelectProgressStartView()
        {
        }

        /// <summary>
        /// Unity calls only this Awake for this component, so unlike its parent it keeps the base
        /// default resolve-error key.
        /// </summary>
        void Awake()
        {
            _notFoundLink = _notFound;
            _loadingLink = _loading;
        }

        /// <summary>
        /// base.ResetView already runs InitButtonsAndLabels, resolved to this class's override,
        /// with whatever id the button held at that point. The callbacks are then replaced, the
        /// review panel's finish callback is cleared, and the id is copied from _last before the
        /// second InitButtonsAndLabels call.
        /// </summary>
        public override void ResetView()
        {
            base.ResetView();
            _onDownloadSuccess = new VoidVoidDelegate(OnPackageDownloadSuccess);
            _onLoadSuccess = new VoidVoidDelegate(OnPackageLoadSuccess);
            _onError = new VoidVoidDelegate(OnPackageError);
			
			Gui.Quiz.Review.GuiReviewPanel rev = GameState.GameStateStack.State.PackageReview._uiPanels[0].GetComponent<Gui.Quiz.Review.GuiReviewPanel>();
			rev._onFinishButtonPressed = null;

			_labelTopic.text = GuiPackageButton._last.GetLabel();
			_packageButton._packageId = GuiPackageButton._last._packageId;
			
            //preload card counts for all difficulties
            MasterManager.Quiz.PreloadCardCountAndAttributions(_packageButton._packageId);
			
			InitButtonsAndLabels();
            
			_resetProgress.OnEnable();
			
			_attributionButton.Reset();
			
			UpdateReviewKnowledge();
        }

        private void OnPackageLoadSuccess()
        {
			InitPackageLoadSuccess();

            Game.Instance.OnPackageLoadSuccess();
        }
        
        protected void OnPackageDownloadSuccess()
        {
            MasterManager.Quiz.PreloadCardCountAndAttributions(_packageButton._packageId);
			_attributionButton.Reset();
        }

        private void OnPackageError()
        {
        }
		
		/// <summary>
		/// The leaderboard id is published only for the last difficulty: with three difficulties,
		/// index 2 gets it and indices 0 and 1 get an empty string.
		/// </summary>
		private void UpdateRankingButton()
		{
			Game.DifficultySettings[] dss = Game.Instance._settings._difficultySettings;
			string lb = MasterManager.Packages.RemotePackagePool.PackageList.GetPackageLeaderboard(_packageButton._packageId);
			Game.Instance._packageWithLeaderboard = (_currentDiffIndex == dss.Length-1) ? lb : String.Empty;
			_rankingButton.OnEnable();
		}

        /// <summary>
        /// Saves the chosen difficulty before the base handler reads UIButton.current and starts
        /// loading.
        /// </summary>
        public override void SelectPackage()
        {
            Game.Instance._settings._difficultyIndex = _currentDiffIndex;
            MasterManager.Packages.UpdatePackageDifficulty(_packageButton._packageId, _currentDiffIndex);
			
			base.SelectPackage();
        }
        
		protected override void InitButtonsAndLabels()
		{
			InitPackageButton();
			InitScoreAndHeader();
			UpdateRankingButton();
		}
		
		void UpdateButtons()
		{
			UpdateScoreLabel();
			UpdateDifficultyLabel();
			UpdateRankingButton();
			UpdateReviewKnowledge();
		}

        void InitPackageButton()
        {
			_packageButton.IsEnabled(true);

            _currentDiffIndex = Game.Instance._settings._difficultyIndex;
			// The global index is passed by ref so the package manager can replace it with the
			// package's own stored difficulty.
			MasterManager.Packages.GetPackageDifficulty(_packageButton._packageId, ref _currentDiffIndex);
        }

        public void OnPlayPressed()
        {
            SelectPackage();
        }
        
		public void OnResetProgress()
		{
			MasterManager.Quiz.ResetProgress(GuiPackageButton._last._packageId);
			
			_resetProgress.OnEnable();
		}

        public void OnChangeDifficultyDec()
        {
            int numDiff = Game.Instance._settings._difficultySettings.Length;
            // Adding numDiff keeps the value non-negative: with three difficulties, index 0
            // becomes (0 + 3 - 1) % 3 = 2.
            _currentDiffIndex = (_currentDiffIndex + numDiff - 1) % numDiff;
            UpdateButtons();
        }

        public void OnChangeDifficultyInc()
        {
            int numDiff = Game.Instance._settings._difficultySettings.Length;
            // With three difficulties, index 2 wraps to 0.
            _currentDiffIndex = (_currentDiffIndex + 1) % numDiff;
            UpdateButtons();
        }
    }
}
