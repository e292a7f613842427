/*
 * Provides one static dictionary of pools, looked up by name such as "particles", plus thin
 * wrappers over GameObject activation.
 */
using PathologicalGames;
using UnityEngine;

public static class PoolManager
{
    public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public static class PoolManagerUtils
{
    internal static void SetActive(GameObject obj, bool state)
    {
        obj.SetActive(state);
    }

    internal static bool activeInHierarchy(GameObject obj)
    {
        return obj.activeInHierarchy;
    }
}
