/*
 * Keeps the list of active enemies, ticks each one every frame and finds the nearest living one.
 * Enemies add themselves in Init and remove themselves in Clean, and Add ignores nulls and
 * duplicates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemySystem : MonoBehaviour
{
	public List<Enemy> Active = new List<Enemy>();

	public void Awake()
	{
		NavMesh.avoidancePredictionTime = 0.5f;
	}

	private void Update()
	{
		for (int i = 0; i < Active.Count; i++)
		{
			Active[i].Tick();
		}
	}

	public Enemy GetClosest(Vector3 position, float maximumRange = float.MaxValue)
	{
		if (Active.Count == 0)
		{
			return null;
		}

		return GetClosest(Active, position, maximumRange);
	}

	private Enemy GetClosest(List<Enemy> collection, Vector3 position, float maximumRange)
	{
		Enemy closest = null;
		for (int i = 0; i < collection.Count; i++)
		{
			var sqrDistance = position.SqrDistanceIgnoreY(collection[i].transform.position);

			// maximumRange is compared with a squared distance that ignores Y, so a 5-unit range
			// must be passed as 25, and each closer hit narrows it further.
			if (sqrDistance < maximumRange && !collection[i].IsDead)
			{
				closest = collection[i];
				maximumRange = sqrDistance;
			}
		}

		return closest;
	}

	public void Add(Enemy enemy)
	{
		if(enemy == null) { return; }
		if (!Active.Contains(enemy))
		{
			Active.Add(enemy);
		}
	}

	public void Remove(Enemy enemy)
	{
		Active.Remove(enemy);
	}
}
