/*
 * Builds the package-related panels and states: package selection, the start and resume views, the
 * card review and the attribution page. One selector panel carries three package views and serves
 * three states, which tell it by index which view to show. Its asset pool links ids to inactive
 * template objects for package rows, topics, the add button and spacers. The start and resume
 * views each sit on a view-selector panel, share their labels, progress and buttons through
 * StartViewParts, and are filled explicitly after their parts are set.
 */
using Core;
using GameState;
using Gui;
using Gui.Menu.Package;
using UnityEngine;
using View;
using static Host.SceneBuilder;

namespace Host
{
    /// <summary>The package selection, start, resume, review and attribution panels.</summary>
    public partial class Scene
    {
        private void BuildPackageStates(GameStates states)
        {
            // The server message attaches to the content manager, so BuildGameParts must already
            // have run.
            BuildServerMessage();

            // One panel holds the selector and its three views (they read the selector from their own object).
            GuiPackageViewSelector selector = Panel<GuiPackageViewSelector>("PackageSelection");
            selector._packageHeaderLabel = Child<UILabel>(selector.transform, "Header");
            Nest(selector, "_loading", "_packageLoadingLabel");
            Nest(selector, "_notFound", "_packageNotFoundLabel");
            // The progress sits under the loading object, so it shows and hides with it; all three
            // views are given this one instance.
            CircularProgress progress = Child<CircularProgress>(selector._loading.transform, "Progress");
            progress._circleSprite = progress.gameObject.AddComponent<UISprite>();
            Buttons(selector.transform, selector, "OnBackTopicPop");
            selector._assetPool = Child(selector.transform, "PackageWidgets").AddComponent<GraphicAssetPool>();

            // The views share the selector's object and transform. Only the flashcard view uses
            // its own loading and not-found keys; the other two share the general ones.
            GuiPackageView all = PackageView<GuiPackageView>(selector, "AllPackages", "ui.package.header.topics", "ui.package.loading", "ui.package.notfound", progress);
            GuiPackageViewQuizlet quizlet = PackageView<GuiPackageViewQuizlet>(selector, "QuizletPackages", "ui.package.header.quizlet", "ui.package.quizlet.loading", "ui.package.quizlet.notfound", progress);
            GuiPackageViewRecent recent = PackageView<GuiPackageViewRecent>(selector, "RecentPackages", "ui.package.header.recent", "ui.package.loading", "ui.package.notfound", progress);
            recent._baseLineOn = false;
            // The order here defines the indices the states use below: 0 for all packages, 1 for
            // flashcards, 2 for recent.
            selector._packageManagers = new GuiPackageView[] { all, quizlet, recent };
            // This must follow PackageView and the back button above, because it reads the view's
            // scroll panel and finds OnBackTopicPop by name.
            BuildQuizletView(quizlet);

            GameObject prefabs = Child(_root.transform, "PackagePrefabs");
            // Templates live under an inactive object, so they are never shown themselves.
            prefabs.SetActive(false);
            selector._assetPool._graphicAssetIDLink = new GraphicAssetPool.GraphicAssetIDLink[]
            {
                Asset("package", PackageWidget(prefabs.transform, "package", selector, "OnSelectPackageSuccess", null)),
                Asset("packageQuizlet", PackageWidget(prefabs.transform, "packageQuizlet", selector, "OnSelectPackageSuccess", quizlet)),
                Asset("topic", TopicButton(prefabs.transform, selector)),
                Asset("add", Button(prefabs.transform, quizlet, "OnButtonAddPackage").gameObject),
                Asset("spacer", Child<UIWidget>(prefabs.transform, "spacer").gameObject),
                Asset("recent", Child<UIWidget>(prefabs.transform, "recent").gameObject),
            };
            // Filled after the explicit wiring, so only the fields left empty get children.
            Fill(selector);
            State(states.PackageSelection, "PackageSelection", selector);
            // All three states share one panel and differ only in this index into
            // _packageManagers.
            states.PackageSelection._packageSelector = 0;
            states.PackageSelection._selectPackageManager = selector;
            State(states.QuizletInstall, "QuizletInstall", selector);
            states.QuizletInstall._packageSelector = 1;
            states.QuizletInstall._selectPackageManager = selector;
            State(states.RecentPackageSelection, "RecentPackageSelection", selector);
            states.RecentPackageSelection._packageSelector = 2;
            states.RecentPackageSelection._selectPackageManager = selector;

            // The start view: its play button is the package button the code clicks through.
            // The start and resume views sit under a view selector, so showing the state's panel resets them.
            GuiPackageSelectProgressStartView start = ViewPanel<GuiPackageSelectProgressStartView>("PackageProgressStart");
            // The start view is passed in as a GuiPackageProgressResume, so it has every field
            // StartViewParts sets. ViewPanel must run first, because StartViewParts puts the
            // progress under _loading.
            StartViewParts(start, "OnPlayPressed");
            // The start view shows the stored progress of the package it shows, not that of the package in memory.
            start._resetProgress._current = Gui.PlayerInfo.FinalResult.GuiPlayerProgressAbstract.DisplayProgress.Cached;
            Buttons(start.transform, start, "OnChangeDifficultyDec", "OnChangeDifficultyInc", "OnResetProgress");
            start._rankingButton = RankingButton(start.transform);
            start._attributionButton = AttributionButton(start.transform);
            Buttons(start.transform, _game, "OnBackPressedPopState");
            // Filled last, so the parts set above are kept.
            Fill(start);
            // The UIPanel is the one on the view selector's object, which also carries the view.
            State(states.PackageProgressStart, "PackageProgressStart", start.GetComponent<UIPanel>());

            GuiPackageProgressResume resume = ViewPanel<GuiPackageProgressResume>("PackageProgressResume");
            // The resume view shares the same parts but plays through OnPlayButtonPressed and has
            // no difficulty, ranking or attribution buttons.
            StartViewParts(resume, "OnPlayButtonPressed");
            Buttons(resume.transform, _game, "OnBackPressedPopState");
            Fill(resume);
            State(states.PackageProgressResume, "PackageProgressResume", resume.GetComponent<UIPanel>());

            Gui.Quiz.Review.GuiReviewPanel review = Panel<Gui.Quiz.Review.GuiReviewPanel>("PackageReview");
            Buttons(review.transform, review, "OnFinishButtonPressed");
            // The card label sits inside a scroll view on its own panel.
            review._scrollView = Child<UIPanel>(review.transform, "CardList").gameObject.AddComponent<UIScrollView>();
            review._cardList = Child<UILabel>(review._scrollView.transform, "Cards");
            Fill(review);
            State(states.PackageReview, "PackageReview", review);

            GuiPackageAttributionView attribution = Panel<GuiPackageAttributionView>("PackageAttribution");
            attribution._label = Child<UILabel>(attribution.transform, "Attributions");
            Buttons(attribution.transform, _game, "OnBackPressedPopState");
            State(states.PackageAttribution, "PackageAttribution", attribution);
        }

        /// <summary>The ranking button: its button, named after the handler it calls, shows the package's leaderboard.</summary>
        private GuiRankingButton RankingButton(Transform parent)
        {
            GuiRankingButton ranking = Child<GuiRankingButton>(parent, "Ranking");
            // Fill must come first so that _button exists before the handler is added.
            Fill(ranking);
            ranking._button.onClick.Add(new EventDelegate(_game, "OnRankings"));
            // Renamed after its handler, the way Button names its objects.
            ranking._button.name = "OnRankings";
            return ranking;
        }

        private static GuiPackageAttributionButton AttributionButton(Transform parent)
        {
            // The object is named after the handler. Its click calls the attribution component
            // added to that same object.
            GuiPackageAttributionButton attribution = Child<UIButton>(parent, "OnAttributionPressed").gameObject.AddComponent<GuiPackageAttributionButton>();
            attribution.GetComponent<UIButton>().onClick.Add(new EventDelegate(attribution, "OnAttributionPressed"));
            attribution.GetComponentInChildren<UILocalize>(true).key = "OnAttributionPressed";
            return attribution;
        }

        private T ViewPanel<T>(string name) where T : GuiPackageAbstractView
        {
            GuiUpdateViewSelector panel = Panel<GuiUpdateViewSelector>(name);
            T view = panel.gameObject.AddComponent<T>();
            // The new view is the selector's only update view.
            panel._updateView = new AbstractUpdateView[] { view };
            // These calls only take effect when the view type declares the named fields.
            Nest(view, "_notFound", "_notFoundLabel");
            Nest(view, "_loading", "_loadingLabel");
            return view;
        }

        /// <summary>The content manager's server message: a panel with the connection notices (their labels localised) and the popup.</summary>
        private void BuildServerMessage()
        {
            GuiServerMessage message = Child<GuiServerMessage>(_uiRoot.transform, "ServerMessage");
            message.gameObject.AddComponent<UIPanel>();
            message._connected = Child<UISprite>(message.transform, "Connecting");
            // Each notice gets a child label whose localisation key is set here.
            Child<UILabel>(message._connected.transform, "Label").GetComponent<UILocalize>().key = "ui.server.check";
            message._connectionfailed = Child<UISprite>(message.transform, "ConnectionFailed");
            Child<UILabel>(message._connectionfailed.transform, "Label").GetComponent<UILocalize>().key = "ui.server.failed";
            message._popUpMessage = Child<UISprite>(message.transform, "PopUpMessage");
            Child<UILabel>(message._popUpMessage.transform, "Message");
            Child<UISprite>(message._popUpMessage.transform, "Glow");
            _game._contentManager._serverMessage = message;
        }

        /// <summary>A view of the selector, on the selector's object, with its own clipped scroll view and grid (one column).</summary>
        private static T PackageView<T>(GuiPackageViewSelector selector, string name, string header, string loading, string notFound, CircularProgress progress) where T : GuiPackageView
        {
            T view = selector.gameObject.AddComponent<T>();
            UIPanel scrollPanel = Child<UIPanel>(selector.transform, name);
            // A 900 by 1000 clip region centred on the panel.
            scrollPanel.baseClipRegion = new Vector4(0f, 0f, 900f, 1000f);
            view._scrollView = scrollPanel.gameObject.AddComponent<UIScrollView>();
            view._grid = Child<UIGrid>(scrollPanel.transform, "Grid");
            // With one cell per line at 160 units each, rows stack as a single column.
            view._grid.maxPerLine = 1;
            view._grid.cellHeight = 160f;
            view._packageHeader = header;
            view._packageLoading = loading;
            view._packageNotFound = notFound;
            // Every view writes to the selector's shared loading and not-found labels.
            view._loadingLabel = selector._packageLoadingLabel;
            view._notFoundLabel = selector._packageNotFoundLabel;
            view._loadProgress = progress;
            return view;
        }

        /// <summary>The flashcard view's parts: the ID keypad (digits 0-9 in order), its info pages and help.</summary>
        private void BuildQuizletView(GuiPackageViewQuizlet quizlet)
        {
            quizlet._packageLoadSuccess = "ui.package.quizlet.success";
            quizlet._scrollViewPanel = quizlet._scrollView.panel;
            // Found by the handler name that Buttons gave the back button on the same object.
            quizlet._backButton = quizlet.transform.Find("OnBackTopicPop").GetComponent<UIWidget>();

            GuiEnterID enterID = Child<UISprite>(quizlet.transform, "EnterID").gameObject.AddComponent<GuiEnterID>();
            enterID._quizletManager = quizlet;
            enterID._labelID = Child<UILabel>(enterID.transform, "ID");
            enterID._labelCursor = Child<UILabel>(enterID.transform, "Cursor");
            enterID._sortedButtonKeys = new UIButton[10];
            // Index i holds the button for digit i, named "Key" plus i, so the array is sorted by
            // digit.
            for (int i = 0; i < 10; i++)
            {
                enterID._sortedButtonKeys[i] = KeyButton(enterID, "Key" + i);
            }
            // The control keys use the same handler as the digits and are told apart by name.
            enterID._buttonDelete = KeyButton(enterID, "KeyDelete");
            enterID._buttonLeft = KeyButton(enterID, "KeyLeft");
            enterID._buttonRight = KeyButton(enterID, "KeyRight");
            enterID._buttonSearch = KeyButton(enterID, "KeySearch");
            quizlet._guiEnterID = enterID;

            quizlet._quizletInfo = Child(quizlet.transform, "QuizletInfo");
            // The info page starts hidden; the help's OnQuizletShowInfo button brings it up.
            quizlet._quizletInfo.SetActive(false);
            View.Tools.LabelFromTextData info = Child<UILabel>(quizlet._quizletInfo.transform, "Info").gameObject.AddComponent<View.Tools.LabelFromTextData>();
            info._label = info.GetComponent<UILabel>();
            info._localised = true;
            info._resourceName = "quizlet-";
            NGUIExtension.UIExTweenSetRestart tweens = quizlet._quizletInfo.AddComponent<NGUIExtension.UIExTweenSetRestart>();
            // The restart component replays this single alpha tween.
            tweens._tweeners = new UITweener[] { quizlet._quizletInfo.AddComponent<TweenAlpha>() };
            Buttons(quizlet._quizletInfo.transform, quizlet, "OnQuizletHideInfo");
            quizlet._quizletHelp = Child(quizlet.transform, "QuizletHelp");
            Buttons(quizlet._quizletHelp.transform, quizlet, "OnQuizletShowInfo");
        }

        /// <summary>A keypad button: named KeyN (a digit) or after its sign, calling GuiEnterID.OnButtonPressed.</summary>
        private static UIButton KeyButton(GuiEnterID enterID, string name)
        {
            // Named's default empty key leaves the label without a localisation key.
            return Named(Button(enterID.transform, enterID, "OnButtonPressed"), name);
        }

        /// <summary>
        /// A package row: the labelled button selects the package, the other (the delete button on
        /// flashcard rows) carries only the id.
        /// </summary>
        private static GameObject PackageWidget(Transform parent, string id, GuiPackageViewSelector selector, string select, GuiPackageViewQuizlet quizlet)
        {
            GuiPackageWidget widget = Child<UISprite>(parent, id).gameObject.AddComponent<GuiPackageWidget>();
            UIButton main = Named(Button(widget.transform, selector, select), "Package");
            widget._packageProgressButton = main.gameObject.AddComponent<GuiPackageButton>();
            if (quizlet != null)
            {
                UIButton delete = Named(Button(widget.transform, quizlet, "OnPackageDeletePressed"), "Delete", "OnPackageDeletePressed");
                widget._packageButton = delete.gameObject.AddComponent<GuiPackageButton>();
            }
            else
            {
                // Rows without a delete button still need a GuiPackageButton to carry the id, so a
                // plain Circle child holds it.
                widget._packageButton = Child(widget.transform, "Circle").AddComponent<GuiPackageButton>();
            }
            widget._backgroundCircle = Child<UISprite>(widget.transform, "Background");
            widget._progressCircle = Child<UISprite>(widget.transform, "Progress");
            return widget.gameObject;
        }

        private static GameObject TopicButton(Transform parent, GuiPackageViewSelector selector)
        {
            // The template is named "topic" and gets an empty label key.
            UIButton topic = Named(Button(parent, selector, "OnSelectTopic"), "topic");
            topic.gameObject.AddComponent<GuiPackageButton>();
            return topic.gameObject;
        }

        private static GraphicAssetPool.GraphicAssetIDLink Asset(string id, GameObject view)
        {
            return new GraphicAssetPool.GraphicAssetIDLink { _assetID = id, _assetView = view };
        }

        /// <summary>The parts the start and resume views share: labels, loading and progress, the package (play) and review buttons.</summary>
        private static void StartViewParts(GuiPackageProgressResume view, string play)
        {
            view._labelTopic = Child<UILabel>(view.transform, "Topic");
            view._labelDifficutly = Child<UILabel>(view.transform, "Difficulty");
            view._labelHighscore = Child<UILabel>(view.transform, "Highscore");
            // This needs _loading, which ViewPanel has already created through Nest.
            view._loadProgress = Child<CircularProgress>(view._loading.transform, "Progress");
            view._loadProgress._circleSprite = view._loadProgress.gameObject.AddComponent<UISprite>();
            view._packageButton = Button(view.transform, view, play).gameObject.AddComponent<GuiPackageButton>();
            // A serialized string is empty, not null, in a scene.
            view._packageButton._packageId = string.Empty;
            view._reviewButton = Button(view.transform, view, "OnReviewButtonPressed");
            // The progress bar and its results label are set here, so the start view can set the
            // bar's display mode afterwards.
            view._resetProgress = Child<Gui.PlayerInfo.FinalResult.GuiPlayerProgressBar>(view.transform, "Learned");
            view._resetProgress._progressBar = view._resetProgress.gameObject.AddComponent<UIProgressBar>();
            view._resetProgress._results = Child<UILabel>(view._resetProgress.transform, "Results");
        }
    }
}
