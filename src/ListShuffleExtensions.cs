using System.Collections.Generic;

public static class ListShuffleExtensions {
    private static System.Random rng = new System.Random();

    /// <summary>
    /// Uses Fisher–Yates shuffle to shuffle a list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list"></param>
    public static void Shuffle<T>(this List<T> list) {
        int n = list.Count;
        while (n > 1) {
            n--;
            // k is drawn from 0..n inclusive, so an element may stay where it is. Lists with 0 or
            // 1 items are left untouched.
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
