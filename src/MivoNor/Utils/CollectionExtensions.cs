using System.Collections.Generic;

namespace MivoNor.Utils
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Fisher-Yates, in place, drawing from UnityEngine.Random so a fixed seed repeats the order.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
