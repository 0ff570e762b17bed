namespace telroVex.Core
{
    /// <summary>
    /// 配列ユーティリティ
    /// </summary>
    public static class ArrayUtil
    {
        /// <summary>
        /// Index of the smallest element; the first one where several are equal.
        /// </summary>
        public static int MinValueIndex(this double[] a)
        {
            int k = 0;
            for (int i = 1; i < a.Length; i++)
            {
                if (a[i] < a[k]) k = i;
            }
            return k;
        }

        /// <summary>
        /// Index of the largest element; the first one where several are equal.
        /// </summary>
        public static int MaxValueIndex(this double[] a)
        {
            int k = 0;
            for (int i = 1; i < a.Length; i++)
            {
                if (a[i] > a[k]) k = i;
            }
            return k;
        }
    }
}
