/*
 * Makes enemies whose colliders enter this trigger fight a living parent player, but only when a
 * complete navmesh path to them stays under 15 units squared.
 */
using UnityEngine;
using UnityEngine.AI;

public class EnemyWakeupSource : MonoBehaviour
{
	private Player player;

	private void Awake()
	{
		player = GetComponentInParent<Player>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (player.IsDead) { return; }

		var path = new NavMeshPath();
		NavMesh.CalculatePath(transform.position, other.transform.position, NavMesh.AllAreas, path);

		if (path.status != NavMeshPathStatus.PathComplete || path.SqrLength() > 15f * 15f)
		{
			return;
		}

		var enemy = other.GetComponentInParent<Enemy>();
		if (enemy != null)
		{
			enemy.Agro();
		}
	}
}
