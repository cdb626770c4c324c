using System.Collections.Generic;

namespace MathExtension
{
    public static class MathTools
    {
        private static RandomExt _random;

        /// <summary>The numbers 0..count-1 in random order; rand null uses a shared generator, made on first use.</summary>
        public static List<int> CreateRandomPermutation(int count, RandomExt rand = null)
        {
            List<int> list = new List<int>(count);
            for (int i = 0; i < count; ++i)
            {
                list.Add(i);
            }
            return CreateRandomPermutation(list, rand);
        }

        /// <summary>A shuffled copy of list (Fisher-Yates); the list itself stays as it is.</summary>
        public static List<T> CreateRandomPermutation<T>(List<T> list, RandomExt rand = null)
        {
            RandomExt r = rand ?? (_random ?? (_random = new RandomExt()));
            List<T> result = new List<T>(list);
            for (int i = result.Count - 1; i > 0; --i)
            {
                int j = r.Next(i + 1);
                T tmp = result[i];
                result[i] = result[j];
                result[j] = tmp;
            }
            return result;
        }

        /// <summary>Reads count bytes from start as one big-endian int (the order package files use).</summary>
        public static int ConvertByteArrayToInt(byte[] bytes, int start, int count)
        {
            int value = 0;
            for (int i = 0; i < count; ++i)
            {
                value = (value << 8) | bytes[start + i];
            }
            return value;
        }
    }
}
