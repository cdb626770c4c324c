/*
 * Loads the tutorial package, then shows a credits panel that scrolls until it is skipped or
 * finishes, which starts the tutorial. A three-state field makes successive enables alternate.
 * From ReadyToStart the package is loaded. From any other state the game is told the tutorial
 * finished, and the state returns to ReadyToStart. ResetView sets the package ID and the success
 * callback that the load relies on.
 */
using UnityEngine;
using View;
using Core;
using System.Collections;

namespace Gui.Menu.Package
{
    public class GuiTutorialStartView : GuiPackageAbstractView
    {
        private enum ETutorialState
        {
            ReadyToStart,
            TutorialFinished,
            TutorialStarted,
        };

        public UISprite _notFound;
        public UISprite _loading;
        public GuiPackageButton _packageButton;

        public CircularProgress _loadProgress;
        public UILabel _loadingLabel;
        public UILabel _notFoundLabel;
        public ScrollTextPanel _creditPanel;
        public UIButton _skipButton;
        private ETutorialState _state;

        //  ---------------  public method    

        void Awake()
        {
            _loadingLink = _loading;
            _notFoundLink = _notFound;
            // The panel calls this on every frame after its end, so it goes through Skip's guard.
            _creditPanel._onFinish = OnSkipButtonPressed;
        }

        void OnEnable()
        {
            // Until the package loads, the credits do not scroll and the skip button stays hidden
            // while the loading sprite shows.
            _creditPanel.EnableScrolling = false;
            _skipButton.gameObject.SetActive(false);
            _loading.gameObject.SetActive(true);
            
            if(_state == ETutorialState.ReadyToStart)
            {
            	SelectPackage();
            	// Set right after the load starts, so skip takes effect once the success callback
            	// reveals the button.
            	_state = ETutorialState.TutorialFinished;
            }
            else
            {
            	Game.Instance.OnTutorialFinished();
            	_state = ETutorialState.ReadyToStart;
            }
        }

        public override void ResetView()
        {
            base.ResetView();

            // The load below reads this ID and reports to this callback.
            _onLoadSuccess = OnTutorialPackageLoadSuccess;
            _packageButton._packageId = Game.Instance._tutorialPackage;
        }

        public override void SelectPackage()
        {
            StartCoroutine(SelectPackageCoroutine());
        }


        protected IEnumerator SelectPackageCoroutine()
        {
            GuiPackageButton packageButton = _packageButton;
            if (packageButton != null)
            {
                ShowLoading(true);

                // We need to wait a frame so that _grid updates itself and
                // we can call transform.childCount to properly reposition it.
                yield return new WaitForEndOfFrame();

                // Wait another frame, so we can see "Loading" for the first time.
                yield return new WaitForEndOfFrame();

                GuiPackageButton._last = packageButton;

                yield return StartCoroutine(PackageLoadCoroutine(packageButton, false));
            }
        }

        /// <summary>
        /// The guard lets only the first call after loading through. The state then stays
        /// TutorialStarted until the view is enabled again.
        /// </summary>
        public void OnSkipButtonPressed()
        {
        	if( _state == ETutorialState.TutorialFinished )
        	{
			    _state = ETutorialState.TutorialStarted;
			    OnFinishCreditPanel();
            }
        }

        private void OnFinishCreditPanel()
        {
            Game.Instance.OnTutorialPackageLoadSuccess();
        }

        /// <summary>
        /// Once loaded, the credits start scrolling and the skip button replaces the loading
        /// sprite.
        /// </summary>
        private void OnTutorialPackageLoadSuccess()
        {
            _creditPanel.EnableScrolling = true;
            _skipButton.gameObject.SetActive(true);
        	_loading.gameObject.SetActive(false);
        }

        protected override void ShowNotFoundMessageDisableButton(GuiPackageButton packageButton, string message)
        {
            _notFoundLabel.text = message;
            ShowNotFoundDisableButton(packageButton);
        }

        /// <summary>
        /// Unlike the package list view, this does not reset the progress circle.
        /// </summary>
        protected override void ShowLoading(string message)
        {
            _loadingLabel.text = message;

            ShowLoading(true);
        }

        protected override void SetProgress(float value)
        {
            _loadProgress.Progress = value;
        }

    }
}
