/*
 * Tracks whether a door is open and plays its open or shut clip. Opening records the direction,
 * and closing plays the shut clip for that same direction. A door counts as see-through when it is
 * open or when its see-through flag is set.
 */
using UnityEngine;
namespace View
{
    namespace Dungeon
    {
        // a doorway that can be opened and closed
        public class DungeonDoorView: MonoBehaviour
        {
            public Animation _animation;
            private bool _wasOpenedInward;

            private bool _isOpen;
            private bool _seeThrough;
            private bool _opensHorizontal;
            public bool SeeThrough { get { return _isOpen || _seeThrough; } }
            public bool IsOpen { get { return _isOpen; } }
            public bool OpensHorizontal { get { return _opensHorizontal; } }

            internal bool SetOpenHorizontal { set { _opensHorizontal = value; } }
            internal bool SetSeeThrough { set { _seeThrough = value; } }
            public void OpenDoor(bool inward)
            {
                // Repeated opens are ignored, so the first direction is kept until the door
                // closes.
                if (_isOpen)
                    return;
                _wasOpenedInward = inward;
                _isOpen = true;
                string name = ((inward) ? "inward" : "outward") + " slam open";
                _animation.Play(name);
            }
            /// <summary>
            /// Closing has no check, so it plays the shut clip even when the door is already
            /// closed, using the last opening direction, which is outward if the door was never
            /// opened.
            /// </summary>
            public void CloseDoor()
            {
                _isOpen = false;
                string name = ((_wasOpenedInward) ? "inward" : "outward") + " slam shut";
                _animation.Play(name);
            }
        }
    }
}
