/*
 * Small helpers: an eager ForEach over any sequence, flattening a vector onto the ground plane,
 * and formatting seconds and fractions as text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        // Runs immediately, in the sequence's enumeration order.
        foreach (var item in source)
        {
            action(item);
        }
    }

    public static Vector3 ZeroCoordinateY(Vector3 vector)
    {
        return new Vector3(vector.x, 0, vector.z);
    }

    public static string ToTimeString(this float seconds)
    {
        // Fractions are dropped: 125.7 becomes 125, giving "2:05".
        var total = Mathf.FloorToInt(seconds);
        return string.Format("{0}:{1:00}", total / 60, total % 60);
    }

    public static string ToHourdTimeString(this float seconds)
    {
        var total = Mathf.FloorToInt(seconds);
        // 3725.2 becomes 3725, giving "1:02:05".
        return string.Format("{0}:{1:00}:{2:00}", total / 3600, total / 60 % 60, total % 60);
    }

    public static string ToPercentString(this float value)
    {
        // 0.456 times 100 rounds to 46, giving "46%".
        return Mathf.RoundToInt(value * 100) + "%";
    }
}
