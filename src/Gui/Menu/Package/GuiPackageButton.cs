/*
 * A button that carries the package id read by click handlers; the static _last holds the most
 * recently selected button across views.
 */
using UnityEngine;
using Gui;
using Events;

namespace Gui.Menu.Package
{
    #region Single packageButton code
    public class GuiPackageButton : GuiButton
    {
        public string _packageId;    //needed for click event

        public static GuiPackageButton _last;

        public void SetLabel(string packageid, string label)
        {
            SetLabel(label);
            _packageId = packageid;
        }
        
        /// <summary>
        /// Disables the NGUI button and removes only this component; the game object stays.
        /// </summary>
        public void DisableButton()
        {
            _button.isEnabled = false;
            Destroy(this);
        }
    }
    #endregion
}
