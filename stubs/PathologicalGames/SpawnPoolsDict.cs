// Stand-in for PathologicalGames' SpawnPoolsDict (PoolManager.Pools): the pools by name; a pool
// asked for by a new name is created on its own object.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPoolsDict : Dictionary<string, SpawnPool>
	{
		public new SpawnPool this[string poolName]
		{
			get
			{
				SpawnPool pool;
				if (!TryGetValue(poolName, out pool) || !pool)
				{
					pool = new GameObject(poolName).AddComponent<SpawnPool>();
					base[poolName] = pool;
				}
				return pool;
			}
		}
	}
}
