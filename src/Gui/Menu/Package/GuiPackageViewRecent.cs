/*
 * Shows the recently played packages as a flat list, plus a button that opens the full package
 * selection. Names are looked up in the remote list first, then in the Quizlet list; IDs found in
 * neither are logged and left out. The grid always ends with at least three package cells, padded
 * with disabled stubs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using View;
using GameState;

namespace Gui.Menu.Package
{
    public class GuiPackageViewRecent : GuiPackageView
    {
        //  ---------------  public method

        public override void ResetView()
        {
            // Forcing a rebuild makes the base reset call the override below. The recent list is
            // therefore rebuilt every time, and this class's coroutine is the one that runs.
            _rebuildOnResetView = true;
            base.ResetView();
        }

        //----------------------------
        protected override void CreateButtonsAndSetLabel()
        {
            Model.Quiz.TopicList remotePackages = MasterManager.Packages.RemotePackagePool.PackageList;
            Model.Quiz.TopicList quizletPackages = MasterManager.Packages.QuizletPackagePool.PackageList;

            _topics = new Model.Quiz.TopicList.TopicEntry();
            _topics._packages = new System.Collections.Generic.Dictionary<string, string>();
            
            List<string> recentList = MasterManager.Packages.RecentPlayedPackages;
            // Dictionary.Add requires each recent ID to appear only once.
            foreach (string packageID in recentList)
            {
                if (remotePackages.GetPackages.ContainsKey(packageID))
                    _topics._packages.Add(packageID, remotePackages.GetPackages[packageID]);
                else if (quizletPackages.GetPackages.ContainsKey(packageID))
                    _topics._packages.Add(packageID, quizletPackages.GetPackages[packageID]);
                else
                    Common.QRDebug.ScreenMessageQueue.LogMessage("package not found in any list " + packageID);
            }

            // An empty stack makes the base back handler return false.
            _currentTopic.Clear();
            StartCoroutine(CreateButtonsAndSetLabelCoroutine());
        }

        protected IEnumerator CreateButtonsAndSetLabelCoroutine()
        {
            // We need to wait a frame so that _grid updates itself and
            // we can call transform.childCount to properly reposition it.
            yield return new WaitForEndOfFrame();
            
            // "*" is the ID of the button that leads to all packages, and its label is localized.
            AddTopicEntry("*", Localization.Get("ui.package.recent.all"));
            
            if (Core.Game.IsWidescreen)
                AddSpacer("--", "spacer");

            AddSpacer(string.Empty, "recent");

            CreateButtonsAndSetLabelForPackage(_topics, "spacer");

            // Create stubs
            int numCreated = _topics._packages.Count;
            // For example, one recent package adds two stubs, giving three cells in all.
            while (numCreated < 3)
            {
                AddPackageEntry(string.Empty, string.Empty);
                numCreated++;
            }
            
            // Wait another frame for the new elements to update ::DRAW
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            CreateButtonsPostProcessing();
        }

        /// <summary>
        /// Any topic button here opens the full selection state instead of drilling down.
        /// </summary>
        public override void SelectTopic()
        {
            Core.Game.GetGameStateStack.PushState(GameStateStack.State.PackageSelection);
        }

    }
}
