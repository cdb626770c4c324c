namespace MathExtension
{
    /// <summary>An int range with both ends inclusive, e.g. the floors "4-6" an item appears on.</summary>
    public class Range
    {
        public int _min;
        public int _max;

        public Range(int min, int max)
        {
            _min = min;
            _max = max;
        }
    }
}
