/*
 * Picks the element of a sequence with the lowest or highest float score from eval, and can also
 * return that score.
 */
using System;
using System.Collections.Generic;

public static class PSHelper  
{
    public static T GetWithSmallestValue<T>(this IEnumerable<T> list, Func<T, float> eval, out float bestValue)
    {
        // Starts at float.MaxValue and compares with <, so ties keep the first element. An empty
        // sequence, or one whose scores are all MaxValue or NaN, returns default(T) with bestValue
        // MaxValue.
        bestValue = float.MaxValue;
        T ret = default(T);
        foreach (var element in list)
        {
            var val = eval(element);
            if(val < bestValue)
            {
                bestValue = val;
                ret = element;
            }
        }
        return ret;
    }

    public static T GetWithSmallestValue<T>(this IEnumerable<T> list, Func<T, float> eval)
    {
        float _;
        return GetWithSmallestValue<T>(list, eval, out _);
    }


    public static T GetWithBiggestValue<T>(IEnumerable<T> list, Func<T, float> eval, out float bestValue)
    {
        // float.MinValue is the most negative finite float, so any score above it replaces the
        // start; ties keep the first element.
        bestValue = float.MinValue;
        T ret = default(T);
        foreach (var element in list)
        {
            var val = eval(element);
            if (val > bestValue)
            {
                bestValue = val;
                ret = element;
            }
        }
        return ret;
    }

    public static T GetWithBiggestValue<T>(IEnumerable<T> list, Func<T, float> eval)
    {
        float _;
        return GetWithBiggestValue<T>(list, eval, out _);
    }
}
