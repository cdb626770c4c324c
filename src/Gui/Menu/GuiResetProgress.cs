/*
 * Two-step reset confirmation. ResetView hides the yes, no and done elements, and the reset button
 * reveals yes and no. Either answer hides them again, and only yes shows the done sprite for one
 * second.
 */
using System.Collections;
using UnityEngine;

namespace Gui.Menu
{
    public class GuiResetProgress : AbstractUpdateView
    {
        public UIButton _yes;
        public UIButton _no;
        public UISprite _reset;

        public GuiResetProgress()
        {
        }

        public override void ResetView()
        {
            _yes.gameObject.SetActive(false);
            _no.gameObject.SetActive(false);
            _reset.gameObject.SetActive(false);
        }

        public void OnResetButtonPressed()
        {
            _yes.gameObject.SetActive(true);
            _no.gameObject.SetActive(true);
        }

        public void OnYesNoButtonPressed()
        {
            _yes.gameObject.SetActive(false);
            _no.gameObject.SetActive(false);

            // A "no" answer only closes the prompt.
            if (UIButton.current == _yes)
            {
				StartCoroutine(ShowResetDone());
			}
        }

        private IEnumerator ShowResetDone()
        {
            _reset.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.0f);
			_reset.gameObject.SetActive(false);
			yield return null;
        }
    }
}
