/*
 * Shows only the player's Quizlet packages, and lets them be added by ID, downloaded again or
 * deleted. The grid starts with two rows of spacers: an "add" row and a blank row. Item counts and
 * post-processing therefore skip 2 × maxPerLine children. Entering an ID leads to DownloadQuizlet.
 * It saves the set, rebuilds the view when the package is new, and reports success, too few cards,
 * not found or an unreachable server. An info overlay with two text pages hides the grid while
 * open; it appears on the first build and on request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using View;
using View.Tools;
using NGUIExtension;

namespace Gui.Menu.Package
{
    public class GuiPackageViewQuizlet : GuiPackageView
    {
        public string _packageLoadSuccess;
        public GuiEnterID _guiEnterID;
        public UIWidget _backButton;
        public UIPanel _scrollViewPanel;
        public GameObject _quizletInfo;
        public GameObject _quizletHelp;
        
        /// <summary>
        /// Only the first grid build after this component is created opens the info overlay by
        /// itself.
        /// </summary>
        private bool _showInfo = true;
        
        /// <summary>
        /// Info overlay page: First shows the "quizlet-" text, Second shows the "quizletmore-"
        /// text, and Hide means the overlay is closing or closed.
        /// </summary>
        enum InfoState
        {
            Hide = 0,
            First = 1,
            Second = 2
        };

        /// <summary>
        /// Reused for each delete, so the pool call receives a one-element set.
        /// </summary>
        private HashSet<string> _removePackageIds = new HashSet<string>();

        private InfoState _infoState = InfoState.First;





        //  ---------------  public method   

        //----------------------------
        public override void ResetView()
        {
            // Set before the base reset, so each package entry instantiates the Quizlet widget
            // template.
            _packageEntryName = "packageQuizlet";

            base.ResetView();
        }

        /// <summary>
        /// Uses the children of the "Quizlet" topic, which must exist whenever the topic dictionary
        /// is present. With no topics it uses an empty entry. The topic stack is not used in this
        /// view.
        /// </summary>
        protected override void CreateButtonsAndSetLabel()
        {
            Dictionary<string, Model.Quiz.TopicList.TopicEntry> quizletTopics = MasterManager.Packages.QuizletPackagePool.PackageList.GetTopicList._topics;
            if (quizletTopics != null)
            {
                _topics = quizletTopics["Quizlet"];
            }
            else
            {
                _topics = new Model.Quiz.TopicList.TopicEntry();
            }

            // Update grid
            StartCoroutine(CreateButtonsAndSetLabelCoroutine());
        }

        /// <summary>
        /// This hides the base coroutine, so only calls made from this class run this version with
        /// its add rows and info overlay.
        /// </summary>
        protected IEnumerator CreateButtonsAndSetLabelCoroutine()
        {
            // We need to wait a frame so that _grid updates itself and
            // we can call transform.childCount to properly reposition it.

            yield return new WaitForEndOfFrame();

            // The two fixed rows count as 2 × maxPerLine items. For example, 4 packages with
            // maxPerLine 2 size the grid for 8 cells, which is 4 rows.
            ResetScrollViewPivotAndPosition(UIWidget.Pivot.Top, 2 * _grid.maxPerLine + _topics.GetCount());

            yield return new WaitForEndOfFrame();

            AddPackageAddButton();
            CreateButtonsAndSetLabelForPackage(_topics, "spacer");

            // Wait another frame for the new elements to update ::DRAW
            yield return new WaitForEndOfFrame();

            CreateButtonsPostProcessing();

            if (_showInfo)
            {
                QuizletShowInfo(true);
                _showInfo = false;
            }
        }


        /// <summary>
        /// Every package widget below the add rows gets the download ring, whatever its install
        /// state.
        /// </summary>
        protected override void CreateButtonsPostProcessing()
        {
            // don't do it for the 2 add rows at the top of the grid
            for (int i = 2 * _grid.maxPerLine; i < _grid.transform.childCount; ++i)
            {
                Transform child = _grid.transform.GetChild(i);
                GuiPackageWidget guiPackage = child.GetComponent<GuiPackageWidget>();
                if (guiPackage != null)
                {
                    guiPackage._backgroundCircle.spriteName = "CloudDownload";
                }
            }
        }

        // insert new entries
        private void AddNewQuizletPackage(string quizletID, string packageName)
        {
            // Rebuilds the whole grid so the new package appears in it.
            PackagePoolChanged();

            ResetView();
        }

        /// <summary>
        /// Each spacer line fills one row. The first row has the "add" asset on the left followed
        /// by spacers; the second row is all spacers.
        /// </summary>
        private void AddPackageAddButton()
        {
            // a new line for the input panel
            AddSpacerLine("add", "spacer");

            // another line for text
            AddSpacerLine("spacer");
        }

        private void RemovePackageAddButton()
        {
            int totalToRemove = 1 * _grid.maxPerLine;
            for (int i = totalToRemove; i >= 0; --i)
                DestroyImmediate(_grid.GetChild(i).gameObject);
        }

        /// <summary>
        /// Each enable shows the help, empties the pending deletion set and clears any error
        /// callback.
        /// </summary>
        void OnEnable()
        {
            _quizletHelp.SetActive(true);
            _removePackageIds.Clear();

            _onError = null;
        }

        void OnDisable()
        {
            HideIDPanel();
            _quizletHelp.SetActive(false);
        }

        //----------------------------

        public override void SetEnable(bool on)
        {
            base.SetEnable(on);
            HideIDPanel();
        }

        //----------------------------
        //----------------------------

        public void OnButtonAddPackage()
        {
            ShowIDPanel();
        }


        //----------------------------
        private void HideIDPanel()
        {
            // While the ID panel is hidden, the scroll panel's bottom anchor sits at 250. It rises
            // to 750 while the panel is shown. Help reappears only while this view is enabled.
            _scrollViewPanel.bottomAnchor.absolute = 250;
            _guiEnterID.GetComponent<UIWidget>().alpha = 0f;
            NGUITools.SetActive(_guiEnterID.gameObject, false);
            _quizletHelp.SetActive(enabled);
        }

        private void ShowIDPanel()
        {
            // Shows the ID entry panel at full alpha and hides the help while the panel is open.
            _scrollViewPanel.bottomAnchor.absolute = 750;
            _guiEnterID.GetComponent<UIWidget>().alpha = 1f;
            NGUITools.SetActive(_guiEnterID.gameObject, true);
            _quizletHelp.SetActive(false);
        }

        //----------------------------
        public override void SelectPackageSuccess()
        {
            // Downloads the chosen set again and switches its ring to "Swipe_Ring" right away. The
            // ring belongs to the widget that is the button's parent.
            GuiPackageButton packageButton = UIButton.current.GetComponent<GuiPackageButton>();
            if (packageButton != null)
            {
                DownloadQuizlet(packageButton._packageId);

                GuiPackageWidget guiPW = packageButton.transform.parent.GetComponent<GuiPackageWidget>();
                guiPW._backgroundCircle.spriteName = "Swipe_Ring";
            }
        }

        public void DownloadQuizlet(string quizletID)
        {
            StartCoroutine(DownloadQuizletCoroutine(quizletID));
        }

        /// <summary>
        /// Shows the indicator, waits two frames, maps the given ID through GetPackageID, and
        /// records whether the package was installed before downloading.
        /// </summary>
        private IEnumerator DownloadQuizletCoroutine(string quizletID)
        {
            // We need to wait a frame so that _grid updates itself and
            // we can call transform.childCount to properly reposition it.
            ShowLoading(true);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            string packageName = string.Empty;
            quizletID = Model.Quiz.QuizQuizletPackagePool.GetPackageID(quizletID);
            bool isNotInstalled = !MasterManager.Packages.QuizletPackagePool.IsPackageInstalled(quizletID);
            // DownloadAndSaveQuizlet returns the card count and fills packageName through the ref
            // argument.
            int cardsCount = MasterManager.Packages.QuizletPackagePool.DownloadAndSaveQuizlet(quizletID, ref packageName);

            // Any cards at all close the ID panel. A package that was not installed before
            // triggers a full rebuild, even when it has too few cards for the success message.
            if (cardsCount != 0)
            {
                HideIDPanel();
                yield return new WaitForEndOfFrame();

                if (isNotInstalled)
                {
                    AddNewQuizletPackage(quizletID, packageName);
                }
            }

            // Four or more cards count as success, and 0 to 3 take the error path. For example, 2
            // cards give "ui.package.datainsufficient", and 0 cards give the not-found text.
            if (cardsCount >= 4)
            {
                StartCoroutine(ShowLoadingSuccess());
            }
            else
            {
                // A short request to the Quizlet server address separates a connection problem
                // from a missing or small set. An unreachable server replaces the other message.
                bool isReachable = true;
                string addr = MasterManager.Packages.QuizletPackagePool.GetQuizletServerAddress(quizletID);
                WWW www = new WWW(addr);
                // A request not done within about 0.5 s of real time counts as unreachable.
                float timer = 0.0f;
                while (!www.isDone)
                {
                    if (timer > 0.5f)
                    {
                        isReachable = false;
                        break;
                    }

                    // RealTime.deltaTime is NGUI's unscaled frame time, so the limit holds even
                    // when Time.timeScale is zero.
                    timer += RealTime.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
                www.Dispose();

                _notFoundLabel.text = Localization.Get(cardsCount == 0 ? _packageNotFound : "ui.package.datainsufficient");
                if (!isReachable)
                {
                    _notFoundLabel.text = Localization.Get("ui.package.connectionfailed");
                }

                ShowNotFound();
            }

            yield return null;
        }

        /// <summary>
        /// Swaps the shared loading label to the success text for 1.5 seconds, then restores the
        /// loading text and hides the indicator.
        /// </summary>
        private IEnumerator ShowLoadingSuccess()
        {

            GuiPackageViewSelector pvs = GetComponent<GuiPackageViewSelector>();
            pvs._packageLoadingLabel.text = Localization.Get(_packageLoadSuccess);
            ShowLoading(true);
            yield return new WaitForSeconds(1.5f);
            pvs._packageLoadingLabel.text = Localization.Get(_packageLoading);
            ShowLoading(false);
        }

        //----------------------------

        public void OnQuizletShowInfo()
        {
            _infoState = InfoState.First;

            QuizletShowInfo(true);
        }

        /// <summary>
        /// The overlay and the grid are never visible together, and the help shows only while the
        /// overlay is closed.
        /// </summary>
        public void QuizletShowInfo(bool show)
        {
            _quizletInfo.SetActive(show);
            _quizletHelp.SetActive(!show);

            _grid.gameObject.SetActive(!show);
            if (show)
            {
                LabelFromTextData ldt = _quizletInfo.GetComponentInChildren<LabelFromTextData>();
                ldt._resourceName = "quizlet-";
                // Disabling and then enabling the component makes Unity run its OnDisable and
                // OnEnable again, this time with the new resource name in place.
                ldt.enabled = false;
                ldt.enabled = true;
            }
        }
        /// <summary>
        /// A call in the First state turns to the second page. A call in any other state plays the
        /// overlay's tweens in reverse and closes it once the longest tween's duration has passed.
        /// </summary>
        public void OnQuizletHideInfo()
        {
            if (_infoState == InfoState.First)
            {
                LabelFromTextData ldt = _quizletInfo.GetComponentInChildren<LabelFromTextData>();
                ldt._resourceName = "quizletmore-";
                ldt.enabled = false;
                ldt.enabled = true;

                _infoState = InfoState.Second;
            }
            else
            {
                _infoState = InfoState.Hide;
                UIExTweenSetRestart tweenSet = _quizletInfo.GetComponent<UIExTweenSetRestart>();
                tweenSet.Reverse();

                float duration = tweenSet.GetMaxDuration;

                Go.to(_quizletInfo, duration, new GoTweenConfig()
                    .onComplete(x =>
                    {
                        QuizletShowInfo(false);
                    }));
            }
        }
        /// <summary>
        /// Deletes the package from the pool, then removes and destroys its widget, which is the
        /// button's parent. The grid is not rebuilt.
        /// </summary>
        public void OnPackageDeletePressed()
        {
            GuiPackageButton packageButton = UIButton.current.GetComponent<GuiPackageButton>();
            if (packageButton != null)
            {
                _removePackageIds.Clear();
                _removePackageIds.Add(packageButton._packageId);

                if (_removePackageIds.Count > 0)
                {
                    MasterManager.Packages.QuizletPackagePool.RemovePackagesByID(_removePackageIds);
                }

                _grid.RemoveChild(packageButton.transform.parent);
                Destroy(packageButton.transform.parent.gameObject);
            }
        }

        /// <summary>
        /// Back only closes the ID panel. Otherwise it returns false so the selector leaves the
        /// state, because this view has no topic level to pop.
        /// </summary>
        public override bool OnBackTopicPop()
        {
            if (_guiEnterID.gameObject.activeSelf)
            {
                HideIDPanel();
                return true;
            }

            return false;
        }
    }
}
