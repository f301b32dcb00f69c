/*
 * Spawns projectiles for enemies and the player and moves them each frame. A fire call normalizes
 * the direction, fans it into one, three or eight shots by type, and gives each shot its own
 * ProjectileInfo with a started particle system. Update ticks every copy and frees it once Tick
 * reports a hit, stopping and clearing its particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileSystem : MonoBehaviour
{
	[Header("References")]
	public Camera Camera;

	public List<ProjectileInfo> Active = new List<ProjectileInfo>();

	private EnemySystem enemySystem;
	private Player player;

	private void Start()
	{
		Initialize();
	}

	private void Initialize()
	{
		enemySystem = FindObjectOfType<EnemySystem>();
		player = FindObjectOfType<Player>();

		// A disabled component also gets no Update, so nothing moves until both objects are found,
		// and each fire call retries the lookup.
		enabled = (enemySystem != null && player != null);
	}

	public void EnemyFire(Vector3 from, Vector3 direction, ProjectileInfo info)
	{
		FireProjectile(from, direction, info, false);
	}

	public void PlayerFire(Vector3 from, Vector3 direction, ProjectileInfo info, int damage)
	{
		FireProjectile(from, direction, info, true, damage);
	}

	private void FireProjectile(Vector3 from, Vector3 direction, ProjectileInfo info, bool shotByPlayer, int damage = 0)
	{
		if (!enabled)
		{
			Initialize();
		}

		if (!info.ProjectileParticle)
		{
			return;
		}

		direction = direction.normalized;

		switch (info.Type)
		{
			case ShotType.Single:
				SingleShot(from, direction, info, shotByPlayer, damage);
				break;
			case ShotType.Radial:
				RadialShot(from, direction, info, shotByPlayer, damage);
				break;
			case ShotType.Spread:
				SpreadShot(from, direction, info, shotByPlayer, damage);
				break;
			default:
				break;
		}
	}

	private void RadialShot(Vector3 from, Vector3 direction, ProjectileInfo info, bool shotByPlayer, int damage)
	{
		// Eight shots in 45-degree steps around world up cover a full circle, starting along the
		// aim.
		for (int i = 0; i < 8; i++)
		{
			SingleShot(from, Quaternion.AngleAxis(i * 45, Vector3.up) * direction, info, shotByPlayer, damage);
		}
	}

	private void SpreadShot(Vector3 from, Vector3 direction, ProjectileInfo info, bool shotByPlayer, int damage)
	{
		// i = -1, 0 and 1 give shots at -35, 0 and +35 degrees around the aim.
		for (int i = -1; i < 2; i++)
		{
			SingleShot(from, Quaternion.AngleAxis(i * 35, Vector3.up) * direction, info, shotByPlayer, damage);
		}
	}

	private void SingleShot(Vector3 from, Vector3 direction, ProjectileInfo info, bool shotByPlayer, int damage)
	{
		var duplicate = new ProjectileInfo()
		{
			Damage = (shotByPlayer ? damage : info.Damage),
			Direction = direction,
			ShotByPlayer = shotByPlayer,
			Speed = info.Speed,
			TimeToLive = info.ProjectileParticle.ParticlePrefab.main.duration,
			HitParticle = info.HitParticle,
			HitSound = info.HitSound,
			PS = info.ProjectileParticle.Play(from),
		};

		if(Camera == null)
		{
			Camera = Camera.main;
		}

		duplicate.Transform = duplicate.PS.transform;
		// The projectile faces the camera with its up axis along its direction of travel.
		var rotation = Quaternion.LookRotation(-Camera.transform.forward, direction);
		duplicate.Transform.rotation = rotation;

		var attackParticle = info.AttackParticle?.Play(from)?.transform;

		if(attackParticle != null)
		{
			attackParticle.rotation = rotation;
		}

		info.AttackSound?.Play(from);

		Active.Add(duplicate);
	}

	private void Update()
	{
		// Iterating backwards keeps Free's removal from skipping the next entry.
		for (int i = Active.Count - 1; i >= 0; i--)
		{
			var info = Active[i];
			var didHit = info.Tick(enemySystem, player);

			if (didHit)
			{
				Free(info);
			}
		}
	}

	private void Free(ProjectileInfo info)
	{
		Active.Remove(info);
		info.PS?.Stop();
		info.PS?.Clear();
	}
}
