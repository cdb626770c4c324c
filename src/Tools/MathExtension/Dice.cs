namespace MathExtension
{
    /// <summary>Dice as written "2d6+1": count dice of sides faces plus a flat bonus.</summary>
    public class Dice
    {
        public int _count;
        public int _sides;
        public int _plus;

        public Dice(int count, int sides, int plus)
        {
            _count = count;
            _sides = sides;
            _plus = plus;
        }
    }
}
