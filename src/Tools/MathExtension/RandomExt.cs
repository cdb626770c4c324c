namespace MathExtension
{
    /// <summary>
    /// The game's random numbers. With a seed the sequence is fixed (a saved floor is rebuilt from
    /// its map's seed); without one it starts from the engine's random numbers. Next(), Next(max)
    /// and Next(min, max) come from System.Random.
    /// </summary>
    public class RandomExt : System.Random
    {
        public RandomExt()
            : base(UnityEngine.Random.Range(0, int.MaxValue))
        {
        }

        public RandomExt(int seed)
            : base(seed)
        {
        }
    }
}
