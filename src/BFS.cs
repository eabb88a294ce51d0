/*
 * Finds a shortest path, by number of steps, between two nodes with breadth-first search,
 * expanding each dequeued node through getNeighbours. It returns the nodes from start to goal
 * inclusive, or null when the goal is unreachable.
 */
using System;
using System.Collections.Generic;

//Breadth-first search
public static class BFS 
{
    public static List<T> ShortestRoute<T>(T from,
                                       T to,
                                       Func<T, IEnumerable<T>> getNeighbours)
                                  where T : class
    {
        var q = new Queue<T>();
        // Records the node each discovered node was reached from and doubles as the visited set.
        // The start maps to null, which stops the walk back along the path.
        var dict = new Dictionary<T, T>(); // [key] = from
        q.Enqueue(from);
        dict.Add(from, null);

        while(q.Count > 0)
        {
            var node = q.Dequeue();
            if(node == to)
            {
                var path = new List<T>();
                var next = to;
                while(next != null)
                {
                    path.Add(next);
                    next = dict[next];
                }
                path.Reverse();
                return path;
            }

            foreach(var n in getNeighbours(node))
            {
                if(!dict.ContainsKey(n))
                {
                    dict.Add(n, node);
                    q.Enqueue(n);
                }
            }
        }

        return null;
    }
}
