/*
 * Static extension helpers for grid bounds checks, squared distances, random list picks, hierarchy
 * paths, squared navmesh path length and short number formatting for display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public static class Extensions
{
    /// <summary>
    /// Checks x against dimension 0 and y against dimension 1; for a 3x4 array, (2,3) is inside and
    /// (3,0) is outside.
    /// </summary>
    public static bool IsInBounds<T>(this Vector2Int vector, T[,] array)
    {
        return !(vector.x < 0 || vector.y < 0 || vector.x >= array.GetLength(0) || vector.y >= array.GetLength(1));
    }

    public static float SqrDistance(this Vector3 vector3, Vector3 other)
    {
        float dx = vector3.x - other.x;
        float dy = vector3.y - other.y;
        float dz = vector3.z - other.z;
        return dx * dx + dy * dy + dz * dz;
    }

    /// <summary>
    /// Both arguments are value copies, so zeroing y here leaves the caller's vectors unchanged.
    /// </summary>
    public static float SqrDistanceIgnoreY(this Vector3 vector3, Vector3 other)
    {
        vector3.y = 0;
        other.y = 0;
        return SqrDistance(vector3, other);
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so the index runs from 0 to Count-1; an
    /// empty list gives null.
    /// </summary>
    public static T GetRandom<T>(this List<T> list) where T : class
    {
        if (list.Count > 0)
            return list[Random.Range(0, list.Count)];

        return null;
    }

    /// <summary>
    /// Walks up the parents to the root and prepends each name, giving a path such as
    /// Root/Panel/Button.
    /// </summary>
    public static string GetFullName(this GameObject go)
    {
        string name = go.name;
        while (go.transform.parent != null)
        {
            go = go.transform.parent.gameObject;
            name = go.name + "/" + name;
        }
        return name;
    }

    /// <summary>
    /// The squared total length: segments of 3 and 4 give 7 * 7 = 49. A null path gives 0.
    /// </summary>
    public static float SqrLength(this NavMeshPath path)
    {
        if (path == null)
            return 0;
        float length = 0;
        // With fewer than two corners the loop never runs and the result is 0.
        for (int i = 0; i < path.corners.Length - 1; i++)
        {
            length += Vector3.Distance(path.corners[i], path.corners[i + 1]);
        }
        return length * length;
    }

    /// <summary>
    /// Each comma before the point divides by 1000: 1,500,000 gives 1.5M, 12,345 gives 12.3k, and
    /// values under 10,000, negatives included, print in full.
    /// </summary>
    public static string ThousandsFormat(this int value)
    {
        if (value >= 1000000)
            return string.Format("{0:###,,.0}M", value);
        if (value >= 10000)
            return string.Format("{0:###,.0}k", value);
        return string.Format("{0}", value);
    }
}
