/*
 * Extension helpers that return the first element of a sequence. PSFirstOrDefault returns
 * default(T) for an empty sequence, while PSFirst does not check MoveNext's result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class PSEnumerable
{
    public static T PSFirst<T>(this IEnumerable<T> en)
    {
        IEnumerator<T> e = en.GetEnumerator();
        e.MoveNext();
        return e.Current;
    }

    public static T PSFirstOrDefault<T>(this IEnumerable<T> en)
    {
        IEnumerator<T> e = en.GetEnumerator();
        if (e.MoveNext())
            return e.Current;
        else
            return default(T);
    }
}
