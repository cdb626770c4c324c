/*
 * Hosts several package views on one panel and forwards NGUI messages to the selected one.
 * SelectManager must run before ResetView or any message, since they all use the current view.
 * Returning from a previous state turns off rebuilding on every view; the next ResetView redraws
 * the current level and turns rebuilding back on.
 */
using UnityEngine;

namespace Gui.Menu.Package
{
    public class GuiPackageViewSelector : AbstractGuiPanel
    {
        public GuiPackageView[] _packageManagers;

        public UILabel _packageHeaderLabel;
        public UILabel _packageLoadingLabel;
        public UILabel _packageNotFoundLabel;

        public UISprite _notFound;
        public UISprite _loading;

        public View.GraphicAssetPool _assetPool;
        public GameObject _baseLine;

        //  ---------------  private

        private GuiPackageView _currentPackageManager;

        private int _selectedNumber = -1;
        
        //  ---------------  public method    

        void Awake()
        {

        }

        /// <summary>
        /// Disables every view first, so only the chosen one ends up enabled. The baseline and the
        /// header, loading and not-found labels follow that view's settings, with its keys
        /// localized. number must be a valid index into _packageManagers.
        /// </summary>
        public void SelectManager(int number)
        {
            for (int i = 0; i < _packageManagers.Length; ++i)
            {
                _packageManagers[i].SetEnable(false);
            }

            _currentPackageManager = _packageManagers[number];
            _currentPackageManager.SetEnable(true);

            _baseLine.SetActive(_currentPackageManager._baseLineOn);



            _packageHeaderLabel.text = Localization.Get(_currentPackageManager._packageHeader);
            _packageLoadingLabel.text = Localization.Get(_currentPackageManager._packageLoading);
            _packageNotFoundLabel.text = Localization.Get(_currentPackageManager._packageNotFound);

            _selectedNumber = number;
        }

        public override void ResetView()
        {
            UIScrollView scrollView = _currentPackageManager._scrollView;

            // Without a baseline, the scroll view component is disabled and the panel's bottom
            // anchor moves from 250 to 210.
            scrollView.enabled = _currentPackageManager._baseLineOn;
            scrollView.GetComponent<UIPanel>().bottomAnchor.Set(0, scrollView.enabled ? 250 : 210);
            _currentPackageManager.ResetView();

            // Rebuilding is restored after the reset, so only the first reset after a return skips
            // it.
            PackageManagersRebuildOnResetView(true);
        }

        protected void PackageManagersRebuildOnResetView(bool value)
        {
            for (int i = 0; i < _packageManagers.Length; ++i)
                _packageManagers[i].RebuildOnResetView = value;
        }

        #region NGUI Messages

        public void OnReturnFromPreviousState()
        {
            PackageManagersRebuildOnResetView(false);
        }

        public void OnSelectTopic()
        {
            _currentPackageManager.SelectTopic();
        }

        public void OnSelectPackage()
        {
            _currentPackageManager.SelectPackage();
        }

        public void OnSelectPackageSuccess()
        {
            _currentPackageManager.SelectPackageSuccess();
        }

        /// <summary>
        /// The state is left only when the view did not handle back and escape is currently
        /// enabled.
        /// </summary>
        public void OnBackTopicPop()
        {
            if (_currentPackageManager.OnBackTopicPop())
                return;

            if (GameState.AbstractGameState.EnableEscape)
                Core.Game.Instance.OnEscapeBackPopState();
        }

        #endregion
    }
}
