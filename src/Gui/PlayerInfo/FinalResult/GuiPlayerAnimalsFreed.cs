/*
 * Shows the local player's count of freed animals as text each time the object is enabled.
 */
using Core;                                     // for Game


namespace Gui.PlayerInfo.FinalResult
{
    //---------------------------------------------------------------------
    public class GuiPlayerAnimalsFreed : UnityEngine.MonoBehaviour
    {
        public UILabel _animalsFreedText;

        //----------------
        void OnEnable()
        {
            // The local player's character must be a Player, or the cast throws.
            Model.RPG.Characters.Player player = (Model.RPG.Characters.Player)Game.Instance.GetDungeonFloor.GetLocalPlayer._character;

            _animalsFreedText.text = player.AnimalsFreed.ToString();
        }
    }
}
