/*
 * Lists quiz packages and nested topics in an NGUI grid, and starts loading or downloading the
 * package the player picks. The topic tree is built by merging the remote and Quizlet package
 * lists. A stack of entries records the drill-down path, with the root at the bottom. Each rebuild
 * first destroys the grid's children. A coroutine then waits frames, sizes the scroll view for the
 * item count, instantiates topic buttons and then package widgets from the asset pool, and runs a
 * post-processing hook. Picking a package sets the load callbacks before the download coroutine
 * starts, because that coroutine may call the success callback directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using View;
using GameState;
using Core;



namespace Gui.Menu.Package
{
    [RequireComponent(typeof(GuiPackageViewSelector))]
    public class GuiPackageView : GuiPackageAbstractView
    {
        /// <summary>
        /// Prefix placed before a topic key to form its button ID, so the key "Science" becomes
        /// "[TPC:Science".
        /// </summary>
        protected const string _topicHID = "[TPC:";

        public UIGrid _grid;
        public string _packageHeader;

        public string _packageLoading;
        public string _packageNotFound;

        public UILabel _notFoundLabel;
        public UILabel _loadingLabel;
        public CircularProgress _loadProgress;


        protected Model.Quiz.TopicList.TopicEntry _topics;

        /// <summary>
        /// Read by the selector. It shows or hides the baseline object, enables or disables the
        /// scroll view, and picks a bottom anchor of 250 when on or 210 when off.
        /// </summary>
        public bool _baseLineOn = true;
        /// <summary>
        /// Drill-down path through the topic tree. The top entry is the level drawn in the grid,
        /// and the root built from the merged lists sits at the bottom.
        /// </summary>
        protected Stack<PackageEntry> _currentTopic = new Stack<PackageEntry>();


        //  ---------------  private

        protected class PackageEntry : Model.Quiz.TopicList.TopicEntry
        {
            /// <summary>
            /// Local Y of the scroll view, recorded when the player leaves this level for a
            /// subtopic or a package.
            /// </summary>
            public float _scrollViewPosY = float.MaxValue;
            /// <summary>
            /// Copies the two dictionary references, so the new entry shares its topics and
            /// packages with the source entry.
            /// </summary>
            public PackageEntry(Model.Quiz.TopicList.TopicEntry entry)
            {
                _topics = entry._topics;
                _packages = entry._packages;
            }
        }


        protected GuiPackageViewSelector _pacmanSelector;
        protected GraphicAssetPool _assetPoolLink;
        public UIScrollView _scrollView;


        /// <summary>
        /// When false, ResetView keeps the topic stack and redraws its top level instead of merging
        /// the package lists again. The selector sets it to false on return from another state and
        /// back to true after each reset.
        /// </summary>
        protected bool _rebuildOnResetView = true;

        /// <summary>
        /// Asset pool ID of the template instantiated for each package. Subclasses change it before
        /// the grid is built.
        /// </summary>
        protected string _packageEntryName = "package";



        public bool RebuildOnResetView { set { _rebuildOnResetView = value; } }


        //  ---------------  public method

        void Awake()
        {
            // The selector is a required component, so it is always present here. Its asset pool
            // and indicator sprites are linked for the base view.
            _pacmanSelector = GetComponent<GuiPackageViewSelector>();

            _assetPoolLink = _pacmanSelector._assetPool;

            _loadingLink = _pacmanSelector._loading;
            _notFoundLink = _pacmanSelector._notFound;

            Vector2 viewSize;
            viewSize = _grid.transform.parent.GetComponent<UIPanel>().GetViewSize();
            // Cells split the panel's visible width evenly. For example, a 720-wide view with
            // maxPerLine 3 gives 240-wide cells.
            _grid.cellWidth = viewSize.x / _grid.maxPerLine;

            List<string> keys = _assetPoolLink.GetKeys();
            // Resizes every pooled template to the cell width while keeping its height, so
            // instances created later already fit one cell.
            foreach (string key in keys)
            {
                GameObject go = _assetPoolLink.GetGraphicAssetByID(key);
                UIWidget widget = go.GetComponent<UIWidget>();
                widget.SetRect(0, 0, _grid.cellWidth, widget.localSize.y);
            }
        }


        static public int perLines = 1;

        /// <summary>
        /// Unity's Destroy removes the objects only after the current frame, so until then they
        /// still count as grid children.
        /// </summary>
        protected void PackagePoolChanged()
        {
            for (int i = 0; i < _grid.transform.childCount; i++)
                Destroy(_grid.transform.GetChild(i).gameObject);
        }

        public virtual void SetEnable(bool on)
        {
            NGUITools.SetActive(_scrollView.gameObject, on);
            enabled = on;
        }


        /// <summary>
        /// With rebuild on, this merges the lists again and resets the stack to the root. With
        /// rebuild off, it redraws the current stack top through the coroutine directly.
        /// </summary>
        public override void ResetView()
        {
            base.ResetView();

            PackagePoolChanged();

            if (_rebuildOnResetView)
            {
                CreateButtonsAndSetLabel();
            }
            else
            {
                StartCoroutine(CreateButtonsAndSetLabelCoroutine());
            }


        }

        protected override void ShowNotFoundMessageDisableButton(GuiPackageButton packageButton, string message)
        {
            _notFoundLabel.text = message;
            ShowNotFoundDisableButton(packageButton);
        }

        /// <summary>
        /// The progress circle is optional, so progress is reset to zero only when one is assigned.
        /// </summary>
        protected override void ShowLoading(string message)
        {
            _loadingLabel.text = message;

            ShowLoading(true);

            if (_loadProgress != null)
            {
                SetProgress(0f);
            }
        }


        protected override void SetProgress(float value)
        {
            _loadProgress.Progress = value;
        }


        /// <summary>
        /// Returns to the root of a freshly merged tree and drops any drill-down path.
        /// </summary>
        protected virtual void CreateButtonsAndSetLabel()
        {
            Model.Quiz.TopicList remotePackages = MasterManager.Packages.RemotePackagePool.PackageList;
            Model.Quiz.TopicList quizletPackages = MasterManager.Packages.QuizletPackagePool.PackageList;
            _topics = Model.Quiz.TopicList.Merge(remotePackages, quizletPackages);

            _currentTopic.Clear();
            _currentTopic.Push(new PackageEntry(_topics));

            StartCoroutine(CreateButtonsAndSetLabelCoroutine());
        }

        protected IEnumerator CreateButtonsAndSetLabelCoroutine()
        {
            // We need to wait a frame so that _grid updates itself and
            // we can call transform.childCount to properly reposition it.

            yield return new WaitForEndOfFrame();
            // Sizing uses the entry count of the level about to be drawn, not the children still
            // in the grid.
            ResetScrollViewPivotAndPosition(UIWidget.Pivot.Top, _currentTopic.Peek().GetCount());

            yield return new WaitForEndOfFrame();
            CreateButtonsAndSetLabelForPackage(_currentTopic.Peek(), "spacer");

            // Wait another frame for the new elements to update ::DRAW

            yield return new WaitForEndOfFrame();

            yield return new WaitForEndOfFrame();
            // Runs two frames after the entries are added, so subclasses can post-process widgets
            // the grid has already laid out.
            CreateButtonsPostProcessing();
        }



        protected void ResetScrollViewPivotAndPosition(UIWidget.Pivot pivot, int count)
        {
            // count items fill (count + maxPerLine - 1) / maxPerLine rows.
            float gridHeight = _grid.cellHeight * ((count + _grid.maxPerLine - 1) / _grid.maxPerLine);
            // Example: 5 items, maxPerLine 2 and cellHeight 100 give 3 rows, 300 high. A clip
            // height of 400 centres the grid, while one of 250 pins it to the given pivot.
            if (gridHeight <= _scrollView.panel.baseClipRegion.w)
                _grid.pivot = _scrollView.contentPivot = UIWidget.Pivot.Center;
            else
                _grid.pivot = _scrollView.contentPivot = pivot;

            // Applies the new content pivot to the scroll position.
            _scrollView.ResetPosition();
        }

        protected virtual void CreateButtonsPostProcessing()
        { }


        private void GridAddChild(GameObject go)
        {
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.zero;
            _grid.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
        }


        // insert new entries
        protected void AddPackageEntry(string packageID, string packageName)
        {
            // An empty ID makes a disabled placeholder with an empty ring; the recent view uses
            // these as stubs. A real ID gets a status ring and a progress fill.
            GameObject go = AddWidgetEntry(packageID, packageName, _packageEntryName);

            GuiPackageWidget guiPW = go.GetComponent<GuiPackageWidget>();

            guiPW.SetLabel(packageID, packageName);

            if (string.IsNullOrEmpty(packageID))
            {
                guiPW.DisableButton();
                guiPW.SetProgress(0f);
            }
            else
            {
                // A package that is not a valid remote package counts as installed and keeps its
                // template's ring sprite.
                bool isInstalled = true;
                if (Model.Quiz.QuizRemotePackagePool.IsValidPackage(packageID))
                {
                    isInstalled = MasterManager.Packages.RemotePackagePool.IsPackageInstalled(packageID);
                    bool newContent = MasterManager.Packages.RemotePackagePool.CheckNewContent(packageID);
                    // Installed with new content shows "CloudSync", installed and current shows
                    // "Swipe_Ring", and not installed shows "CloudDownload".
                    guiPW._backgroundCircle.spriteName = isInstalled ? (newContent ? "CloudSync" : "Swipe_Ring") : "CloudDownload";
                }

                int progress = MasterManager.Packages.GetPackageProgress(packageID);
                int total = MasterManager.Packages.GetPackageNumCards(packageID);

                float p = total != 0   //package can be empty
                    ? (float)progress / (float)total
                    : 0;


                // For example, 12 of 40 cards gives 0.3. An uninstalled package shows 0 whatever
                // its stored progress.
                guiPW.SetProgress(isInstalled ? p : 0);
            }
        }

        protected void AddTopicEntry(string packageID, string packageName)
        {
            GameObject go = AddWidgetEntry(packageID, packageName, "topic");

            GuiPackageButton guiPB = go.GetComponent<GuiPackageButton>();

            guiPB.SetLabel(packageID, packageName);
        }

        private GameObject AddWidgetEntry(string packageID, string packageName, string assetID)
        {
            GameObject go_in = _assetPoolLink.GetGraphicAssetByID(assetID);

            // Instantiate it
            GameObject go = (GameObject)Instantiate(go_in);
            GridAddChild(go);
            go.name = "Package " + packageName;

            return go;
        }

        protected void CreateButtonsAndSetLabelForPackage(Model.Quiz.TopicList.TopicEntry topicEntries, string addSpacer)
        {
            // Topics are added before packages, so topic buttons fill the first cells. Each topic
            // button gets the prefixed ID and the bare key as its label.
            if (topicEntries._topics != null)
            {
                foreach (string k in topicEntries._topics.Keys)
                   AddTopicEntry(_topicHID + k, k);
            }

            if (topicEntries._packages != null)
            {
                foreach (KeyValuePair<string, string> kvp in topicEntries._packages)
                    AddPackageEntry(kvp.Key, kvp.Value);
            }
        }

        protected void AddSpacerLine(string assetID)
        {
            AddSpacerLine(assetID, assetID);
        }

        protected void AddSpacerLine(string leftAssetID, string rightAssetID)
        {
            AddSpacer("left", leftAssetID);

            // One left spacer plus maxPerLine - 1 right spacers fill exactly one grid row, for
            // example 3 cells when maxPerLine is 3.
            for (int i = 1; i < _grid.maxPerLine; ++i)
                AddSpacer("right", rightAssetID);
        }

        protected void AddSpacer(string prefix, string assetID)
        {
            // Instantiate it
            GameObject go = (GameObject)Instantiate(_assetPoolLink.GetGraphicAssetByID(assetID));
            GridAddChild(go);
            go.name = prefix + assetID;
        }
       
        
        //-------------------------------

        public virtual void SelectTopic()
        {
            // UIButton.current is the button that sent the NGUI click. Nothing happens if it has
            // no GuiPackageButton.
            GuiPackageButton packageButton = UIButton.current.GetComponent<GuiPackageButton>();
            if (packageButton != null)
            {
                _currentTopic.Peek()._scrollViewPosY = _scrollView.transform.localPosition.y;
                // The button's label text must equal a key of the current level's _topics, because
                // it is used to look up the child entry pushed onto the stack.
                _currentTopic.Push(new PackageEntry(_currentTopic.Peek()._topics[packageButton.GetUILabel.text]));

                PackagePoolChanged();
                StartCoroutine(CreateButtonsAndSetLabelCoroutine());
            }
        }


        public virtual void SelectPackageSuccess()
        {
            GuiPackageButton packageButton = UIButton.current.GetComponent<GuiPackageButton>();
            if (packageButton != null)
            {
                if (_currentTopic.Count > 0)
                    _currentTopic.Peek()._scrollViewPosY = _scrollView.transform.localPosition.y;

                Game.Instance._packageWithLeaderboard = string.Empty;

                // A plain load and a finished download both lead to the package progress state.
                // These callbacks must be set before the coroutine starts, since it may call
                // _onLoadSuccess without downloading.
                _onLoadSuccess = OnSelectSuccessPackageLoadSuccess;
                _onDownloadSuccess = OnSelectSuccessPackageLoadSuccess;

                _markLoadSuccessInAnalytics = false;
                _onError = OnSelectSuccessPackageError;

                GuiPackageButton._last = packageButton;


                StartCoroutine(DownloadSelectedPackageCoroutine(packageButton));
            }
        }

        private void OnSelectSuccessPackageLoadSuccess()
        {
            AbstractGameState.EnableEscape = true;
            Game.GetGameStateStack.PushState(GameStateStack.State.PackageProgressStart);
        }


        /// <summary>
        /// A failed load still opens the package when its file exists on disk.
        /// </summary>
        private void OnSelectSuccessPackageError()
        {
            AbstractGameState.EnableEscape = true;
            if( Model.Quiz.QuizPackageManager.CheckFileExistsLocally(GuiPackageButton._last._packageId))
                OnSelectSuccessPackageLoadSuccess();
        }

        /// <summary>
        /// Shows the indicator and waits two frames. It then downloads only when the package is not
        /// loaded and, for a valid remote package, has new content or no local file. Every other
        /// case, including non-remote packages, goes straight to _onLoadSuccess.
        /// </summary>
        protected IEnumerator DownloadSelectedPackageCoroutine(GuiPackageButton packageButton)
        {
            if (packageButton != null)
            {
                GuiPackageButton._last = packageButton;

                string packageID = packageButton._packageId;

                // We need to wait a frame so that _grid updates itself and
                // we can call transform.childCount to properly reposition it.

                ShowLoading(true);

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();

                bool loadPackage = !MasterManager.Quiz.IsPackageLoaded(packageID);
                bool download = false;

                if (Model.Quiz.QuizRemotePackagePool.IsValidPackage(packageID))
                {
                    download = MasterManager.Packages.RemotePackagePool.CheckNewContent(packageID) ||
                               (!Model.Quiz.QuizPackageManager.CheckFileExistsLocally(packageID));
                }

                if (loadPackage && download)
                {
                    yield return StartCoroutine(PackageDownloadCoroutine(packageButton, download));
                }
                else
                {
                    _onLoadSuccess();
                }
            }
        }

        //-------------------------------

        public virtual bool OnBackTopicPop()
        {
            // Returns true when it stepped back a level, so the selector does not also leave the
            // state. At the root it clears the grid and returns false.
            if (_currentTopic.Count > 1)
            {
                // The scroll Y is stored on the entry being removed, and the level below it is
                // redrawn.
                _currentTopic.Pop()._scrollViewPosY = _scrollView.transform.localPosition.y;

                PackagePoolChanged();
                StartCoroutine(CreateButtonsAndSetLabelCoroutine());

                return true;
            }
            PackagePoolChanged();
            return false;
        }

    }
}
