using System;
using System.Collections.Generic;
using System.Linq;

public static class CollectionExtensions
{
    public static T Random<T>(this IList<T> list)
    {
        if (list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static IEnumerable<T> Randomize<T>(this IEnumerable<T> source)
    {
        List<T> shuffled = source.ToList();
        for (int i = shuffled.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = swap;
        }
        return shuffled;
    }

    // data is a ring buffer sorted ascending from the slot after head (oldest) round to head (newest).
    // lower is the slot of the last element <= value, upper the slot of the first element >= value (-1 if none).
    public static bool BinarySearchCircular<T>(this T[] data, T value, int head, out int lower, out int upper) where T : IComparable<T>
    {
        int count = data.Length;
        int min = 0;
        int max = count - 1;
        while (min <= max)
        {
            int mid = (min + max) / 2;
            int index = (head + 1 + mid) % count;
            int compare = data[index].CompareTo(value);
            if (compare == 0)
            {
                lower = index;
                upper = index;
                return true;
            }
            if (compare < 0)
            {
                min = mid + 1;
            }
            else
            {
                max = mid - 1;
            }
        }
        lower = max < 0 ? -1 : (head + 1 + max) % count;
        upper = min >= count ? -1 : (head + 1 + min) % count;
        return false;
    }
}
