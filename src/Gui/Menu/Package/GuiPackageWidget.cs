/*
 * Holds the parts of one package cell: its two buttons, the progress fill and the status ring.
 */
using UnityEngine;


namespace Gui.Menu.Package
{
    public class GuiPackageWidget : MonoBehaviour
    {
        public GuiPackageButton _packageButton;
        public GuiPackageButton _packageProgressButton;
        public UISprite _progressCircle;
        public UISprite _backgroundCircle;

        /// <summary>
        /// The main button receives only the ID, while the progress button receives both the ID and
        /// the label.
        /// </summary>
        public void SetLabel(string packageID, string packageName)
        {
            _packageButton._packageId = packageID;
            _packageProgressButton.SetLabel(packageID, packageName);
        }

        /// <summary>
        /// progress is a fill fraction, from 0 for empty to 1 for full.
        /// </summary>
        public void SetProgress(float progress)
        {
            _progressCircle.fillAmount = progress;
        }

        public void DisableButton()
        {
            _packageProgressButton.DisableButton();
        }

    }
}
