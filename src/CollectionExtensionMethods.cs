/*
 * Adds helpers for lists, arrays and dictionaries: shuffling and random picks driven by
 * UnityEngine.Random, wrap-around indexing, removal that returns the removed item, and visiting or
 * in-place transforming of each element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public static class CollectionExtensionMethods
{
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // The integer Range excludes its upper bound, so k falls in 0..n and an element can
            // stay put, as the Fisher-Yates shuffle requires.
            int k = UnityEngine.Random.Range(0, n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static T GetRandom<T>(this IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T PopRandom<T>(this IList<T> list)
    {
        // On an empty list Range(0, 0) gives 0, so the indexing fails.
        var index = UnityEngine.Random.Range(0, list.Count);
        var val = list[index];

        list.RemoveAt(index);

        return val;
    }

    public static T Pop<T>(this IList<T> list, int index)
    {
        // Wraps the index into range by whole list lengths, e.g. with 5 items 7 becomes 2 and -1
        // becomes 4.
        while (list.Count > 0 && index >= list.Count)
            index -= list.Count;
        while (index < 0)
            index += list.Count;

        var val = list[index];

        list.RemoveAt(index);

        return val;
    }

    public static T Get<T>(this IList<T> list, int index)
    {
        while (list.Count > 0 && index >= list.Count)
            index -= list.Count;
        while (index < 0)
            index += list.Count;
        
        return list[index];
    }

    public static TValue Pop<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
    {
        var val = dict[key];
        dict.Remove(key);
        return val;
    }

    public static void Map<T>(this IList<T> list, Action<T> fn)
    {
        for (int i = 0; i < list.Count; i++)
        {
            fn(list[i]);
        }
    }

    public static void Map<T>(this T[] list, Action<T> fn)
    {
        for (int i = 0; i < list.Length; i++)
        {
            fn(list[i]);
        }
    }

    /// <summary>
    /// Unlike Map, Apply writes each function result back into its slot.
    /// </summary>
    public static void Apply<T>(this IList<T> list, Func<T, T> fn)
    {
        for (int i = 0; i < list.Count; i++)
        {
            list[i] = fn(list[i]);
        }
    }

    public static void Apply<T>(this T[] list, Func<T, T> fn)
    {
        for (int i = 0; i < list.Length; i++)
        {
            list[i] = fn(list[i]);
        }
    }
}
