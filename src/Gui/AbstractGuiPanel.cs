/*
 * Base for GUI panels, adding an NGUI panel and an id to an update view.
 */
using GameState;
using UnityEngine;

namespace Gui {
    public abstract class AbstractGuiPanel : AbstractUpdateView {
        public UIPanel _uiPanel;
        public string _id;
    }
}
