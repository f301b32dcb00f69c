/*
 * Keeps at most one enemy per spawner, drawn from a static pool shared by every spawner, and
 * respawns it through timed tasks. Enabling either resumes a pending respawn task stored under
 * this spawner's id or spawns at once. Disabling returns the enemy to the pool, except while the
 * application is quitting.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
	public Enemy EnemyPrefab;
	public EnemyData enemyData;

	private static ObjectPool<Enemy> pool;

	private Transform poolTransform;
	private Transform activeTransform;

	private string Id => GetComponent<IdentifiedMapDetail>().DetailId;

	private Enemy enemy;

	private bool onCooldown;
	private bool appQuit;

	public void OnEnable()
	{
		poolTransform = GameObject.Find("MonsterPool")?.transform;
		activeTransform = GameObject.Find("ActiveStuff")?.transform;

		onCooldown = false;

		// If we are on cooldown resume cooldown, otherwise spawn enemy
		if (Services.TaskManager.GetTask(Id) is EnemyRespawnTask task)
		{
			task.Spawner = this;
			onCooldown = true;
		}

		// The static pool is built once, by whichever spawner enables first, so its prefab and its
		// OnGet and OnRelease callbacks, with their parent transforms, belong to that spawner.
		if (pool == null)
		{
			pool = new ObjectPool<Enemy>(OnGet, OnRelease, EnemyPrefab);
		}

		if (!onCooldown)
		{
			Spawn();
		}
	}

	private void OnApplicationQuit()
	{
		appQuit = true;
	}

	public void OnDisable()
	{
		if (!appQuit)
		{
			CleanUp();
		}
	}

	public void Spawn()
	{
		if (enemyData == null)
		{
			return;
		}

		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		// Any current enemy goes back to the pool before a new one is taken.
		CleanUp();
		var player = FindObjectOfType<Player>();
		// A player within 10 units (100 squared) blocks the spawn, and another respawn task is
		// queued instead.
		if(player != null && transform.position.SqrDistance(player.CenterPosition) < 100f)
		{
			Services.TaskManager.AddTask(new EnemyRespawnTask(this, 10));
			return;
		}

		enemy = pool.Get();
		enemy.transform.position = transform.position;
		enemy.Init(this, enemyData);
	}

	private void CleanUp()
	{
		if(enemy == null) { return; }
		pool.Release(enemy);
		enemy = null;
	}

	public void EnemyDied()
	{
		Services.TaskManager.AddTask(new EnemyRespawnTask(this, enemyData.RespawnSeconds));
	}

	private void OnGet(Enemy spawnedEnemy)
	{
		spawnedEnemy.transform.SetParent(activeTransform, true);
	}

	private void OnRelease(Enemy releasedEnemy)
	{
		if(releasedEnemy == null) { return; }
		releasedEnemy.Clean();
		releasedEnemy.transform.SetParent(poolTransform, true);
	}
}
