using UnityEngine;

namespace Gui
{
    public abstract class AbstractUpdateView : MonoBehaviour
    {
//- abstract ------------------------

        /// <summary>
        /// This is called, if the view is entered/shown again. Do all resets.
        /// </summary>
        public abstract void ResetView();

//- virtual ------------------------

        public virtual void InitView()
        {
            // Runs ResetView first and then moves the view back to x = 0, so any horizontal offset
            // set in the editor is removed.
            ResetView();

            // GUI Safe-Zone
            Vector3 localPosition = transform.localPosition;
            localPosition.x = 0;
            transform.localPosition = localPosition;
        }
    }
}
