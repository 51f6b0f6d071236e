/*
 * Keeps the zero-based position of the current item of a loop driven by Counter in a per-thread
 * static that Count reads. Nested Counter loops save the outer position on entry and restore it on
 * exit.
 */
using System.Collections.Generic;

namespace Zalnodor.Utility
{
    /// <summary>
    /// 列挙のループを補助する。Counter でループ中は Count が現在の要素の位置 (0 から) を返します。
    /// </summary>
    public static class LoopContext
    {
        /// <summary>
        /// Each thread has its own position, which starts at 0.
        /// </summary>
        [System.ThreadStatic]
        private static int _count;

        /// <summary>
        /// Counter でループ中の要素の位置 (0 から)
        /// </summary>
        public static int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// 要素を返しながら Count を更新する。ループを抜けると外側のループの位置に戻します。
        /// </summary>
        public static IEnumerable<T> Counter<T>(IEnumerable<T> seq)
        {
            // This runs at the first MoveNext, not at the call. For example, an outer position of
            // 2 saved here comes back in finally.
            int outer = _count;
            int index = 0;
            try
            {
                foreach (T item in seq)
                {
                    _count = index++;
                    yield return item;
                }
            }
            finally
            {
                // This also runs on break or on an exception, since foreach disposes the iterator.
                _count = outer;
            }
        }

        /// <summary>
        /// 0 から n - 1 までを返しながら Count を更新する
        /// </summary>
        public static IEnumerable<int> Counter(int n)
        {
            return Counter(System.Linq.Enumerable.Range(0, n));
        }

        /// <summary>
        /// 各要素に処理を行う
        /// </summary>
        public static void ForEach<T>(IEnumerable<T> seq, SubDelegate<T> proc)
        {
            foreach (T item in seq)
            {
                proc(item);
            }
        }

        /// <summary>
        /// 各要素を変換した列挙を返す (遅延評価)
        /// </summary>
        public static IEnumerable<TOut> Convert<TIn, TOut>(IEnumerable<TIn> seq, FunctionDelegate<TOut, TIn> convert)
        {
            foreach (TIn item in seq)
            {
                // convert runs only as the items are enumerated.
                yield return convert(item);
            }
        }
    }
}
