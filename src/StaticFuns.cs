/*
 * Computes the dot product of two Vector3 values by summing component products.
 */
using UnityEngine;

public static class StaticFuns
{
    /// <summary>
    /// 两个向量的数量积
    /// </summary>
    public static float dotProduct(Vector3 a, Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }
}
