// Stand-in for the Unity engine's Animator, AnimatorStateInfo and Animation (UnityEngine): no state machine and no clips, so they animate nothing.
namespace UnityEngine
{
    /// <summary>What an Animator reports about the state it is in.</summary>
    public struct AnimatorStateInfo
    {
        public float length;
    }

    /// <summary>Triggers and parameters change nothing; with no clips, every state lasts one second.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;

        /// <summary>A hash of the name (FNV-1a over its characters); the same name gives the same hash.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "")
                h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void SetTrigger(string name)
        {
        }

        public void SetTrigger(int id)
        {
        }

        public void SetInteger(string name, int value)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = 1f };
        }
    }

    public class Animation : Behaviour
    {
        public void Play(string animation)
        {
        }
    }
}
