/*
 * Writes the current dungeon floor number into a label whenever the object is enabled.
 */
using Core;


namespace Gui.PlayerInfo.FinalResult
{
    //---------------------------------------------------------------------
    public class GuiPlayerFloor : UnityEngine.MonoBehaviour
    {
        public UILabel _floorReachedText;

        void OnEnable()
        {
            _floorReachedText.text = Game.Instance.GetDungeonFloor._currentFloor.ToString();
        }
    }
}
