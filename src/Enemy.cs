/*
 * Runs a small state machine per enemy: wandering near its spawner, fighting the player, walking
 * home, dead, or parked in the pool. EnemySystem calls Tick each frame for registered enemies, and
 * Tick forwards to the current state. Init registers the enemy and enters Idle, and Clean enters
 * Pooled and unregisters it. Hurt and Agro switch to a fresh Fight. Death starts a timed loot drop
 * and tells the spawner, which schedules a respawn task.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.AI;

public class Enemy : MonoBehaviour
{
	/// <summary>
	/// Every switch goes through EnterState, which calls Exit on the old state and then Enter on
	/// the new one, and Tick runs once per enemy Tick. Idle, Dead, Return and Pooled have no
	/// fields, so one shared instance serves all enemies, while Fight holds per-fight data and is
	/// created anew each time.
	/// </summary>
	private abstract class State
	{
		public static State Idle = new Idle();
		public static State Dead = new Dead();
		public static State Return = new Return();
		public static State Pooled = new Pooled();

		public virtual void Enter(Enemy enemy) { }
		public virtual void Tick(Enemy enemy) { }
		public virtual void Exit(Enemy enemy) { }
	}

	/// <summary>
	/// Does nothing, so a pooled enemy's Tick is idle once the previous state's Exit has run.
	/// </summary>
	private class Pooled : State { }

	private class Idle : State
	{
		public override void Enter(Enemy enemy)
		{
			enemy.StatusBar.gameObject.SetActive(false);
			enemy.myCollider.enabled = true;
			enemy.navAgent.enabled = true;
			// Wandering moves at half the data's move speed, and Exit restores the full speed.
			enemy.navAgent.speed = enemy.Data.MoveSpeed / 2f;
		}

		public override void Exit(Enemy enemy)
		{
			enemy.navAgent.speed = enemy.Data.MoveSpeed;
		}

		public override void Tick(Enemy enemy)
		{
			if (Time.time < enemy.nextMoveTimestamp) { return; }

			// The next wander pick waits moveCooldown plus up to 3 random seconds, for example 5 +
			// 0.4 × 3 = 6.2 seconds from now.
			enemy.nextMoveTimestamp = 
				  Time.time 
				+ enemy.moveCooldown 
				+ Random.value * 3f;

			var destination = enemy.RandomPoint;
			enemy.navAgent.SetDestination(destination);

			enemy.HandleSpriteFlipping();
		}
	}

	private class Fight : State
	{
		/// <summary>
		/// Starts at zero for each new Fight, so the first attack is gated only by Time.time
		/// passing AttackCooldown.
		/// </summary>
		private float attackTimestamp;
		private EnemyData data;

		private const float StoppingTime = 0.25f;

		/// <summary>
		/// An AttackSpeed of 100 gives 1 second between attacks, 200 gives 0.5 s and 50 gives 2 s,
		/// while 0 makes the float cooldown infinite.
		/// </summary>
		private float AttackCooldown => 100f / data.AttackSpeed;

		private float RangeSquared => data.AttackRange * data.AttackRange;

		public override void Enter(Enemy enemy)
		{
			enemy.navAgent.enabled = true;
			// Halts the agent 1.5 units short of the player, and Return sets this back to 0.
			enemy.navAgent.stoppingDistance = 1.5f;
			enemy.StatusBar.gameObject.SetActive(true);
			enemy.StatusBar.SetBarValue(enemy.LifePercent);
			enemy.StatusBar.MoveLazyToQuick();
			data = enemy.Data;

			if(enemy.player == null)
			{
				enemy.player = FindObjectOfType<Player>();
			}
		}

		public override void Tick(Enemy enemy)
		{
			// ChaseSqrDistance is 10 units from the spawn point, squared. Past it the enemy gives up
			// and heads home.
			if(enemy.transform.position.SqrDistanceIgnoreY(enemy.mySpawn.transform.position) >= ChaseSqrDistance)
			{
				enemy.EnterState(Return);
				return;
			}

			// Idle hides the status bar and slows the enemy to wandering speed.
			if (enemy.player.IsDead)
			{
				enemy.EnterState(Idle);
				return;
			}

			// After an attack the agent stays halted for StoppingTime, 0.25 s, and then resumes
			// the chase.
			if (enemy.navAgent.isStopped && Time.time > attackTimestamp + StoppingTime)
			{
				enemy.navAgent.isStopped = false;
			}

			enemy.HandleSpriteFlipping();
			enemy.navAgent.SetDestination(enemy.player.CenterPosition);

			// The cooldown check comes after SetDestination, so the enemy keeps chasing between
			// attacks.
			if (Time.time < attackTimestamp + AttackCooldown)
			{
				return;
			}

			if(!enemy.TargetInRange)
			{
				return;
			}

			enemy.animator.SetTrigger("Attack");
			attackTimestamp = Time.time;
			// Stopping the agent and zeroing its velocity holds the enemy in place while the
			// attack animation plays.
			enemy.navAgent.isStopped = true;
			enemy.navAgent.velocity = Vector3.zero;
		}

		public override void Exit(Enemy enemy)
		{
			// A fight that ends within StoppingTime of an attack must not leave the agent halted.
			enemy.navAgent.isStopped = false;
		}
	}

	private class Dead : State
	{
		public override void Enter(Enemy enemy)
		{
			enemy.animator.SetBool("Dead", true);
			enemy.navAgent.enabled = false;
			// Loot runs as a coroutine on this enemy, and EnemyDied queues the spawner's respawn
			// task.
			enemy.DropLoot();
			enemy.mySpawn.EnemyDied();
			enemy.myCollider.enabled = false;
			enemy.StatusBar.gameObject.SetActive(false);
		}

		public override void Exit(Enemy enemy)
		{
			// Clean leaves Dead through this Exit, so a reused enemy starts without the dead flag.
			enemy.animator.SetBool("Dead", false);
		}
	}

	private class Return : State
	{
		public override void Enter(Enemy enemy)
		{
			enemy.navAgent.enabled = true;
			// Heads home at a fixed speed of 3, and a stopping distance of 0 lets the enemy
			// actually reach the spawner.
			enemy.navAgent.speed = 3f;
			enemy.navAgent.stoppingDistance = 0f;
			enemy.navAgent.SetDestination(enemy.mySpawn.transform.position);
		}

		public override void Tick(Enemy enemy)
		{
			var currentPosition = enemy.transform.position;
			var spawnerPosition = enemy.mySpawn.transform.position;
			// Within 1 unit of the spawner on the XZ plane, the enemy goes back to Idle.
			if (currentPosition.SqrDistanceIgnoreY(spawnerPosition) <= 1f)
			{
				enemy.EnterState(Idle);
			}

			enemy.HandleSpriteFlipping();
		}

		public override void Exit(Enemy enemy)
		{
			enemy.navAgent.speed = enemy.Data.MoveSpeed;
		}
	}

	public EnemyData Data;

	[Header("References")]
	public Collider myCollider;
	public Transform projectileSpawn;
	public Transform GraphicsTransform;
	public ItemPickup PickupPrefab;
	public StatusBar StatusBar;

	public Material HurtMaterial;
	public ParticleGroup FootstepParticle;

	private EnemySystem enemySystem;
	private ProjectileSystem projectileSystem;
	private Player player;

	public EnemySpawner mySpawn;

	private Animator animator;
	private NavMeshAgent navAgent;
	private State state;
	private int health;

	private Material OriginalMaterial;
	private float HurtTime = -1;

	private float moveCooldown = 5f;
	private float wanderRange = 4f;

	private const float ChaseSqrDistance = 100f;

	private const string SlimesSlayedEventId = "YOUR_SLIMES_SLAYED_EVENT_ID";

	private float nextMoveTimestamp;

	public bool IsDead => state is Dead;

	private bool SpriteIsFlipped => GraphicsTransform.localScale.x < 0;

	/// <summary>
	/// The sprite should face left whenever the agent's destination lies at a smaller x than the
	/// enemy.
	/// </summary>
	private bool SpriteShouldBeFlipped => navAgent.destination.x < transform.position.x;

	/// <summary>
	/// The float cast avoids integer division, so 30 health out of 120 gives 0.25.
	/// </summary>
	private float LifePercent => (float)health / Data.MaxHealth;

	/// <summary>
	/// Measured in full 3D from the projectile spawn, unlike the chase checks, which ignore Y.
	/// </summary>
	private bool TargetInRange => 
		(projectileSpawn.position.SqrDistance(player.CenterPosition)
		< Data.AttackRange * Data.AttackRange);

	private Vector3 RandomPoint
	{
		get
		{
			var inRangeOffset = new Vector3(Random.Range(-wanderRange, wanderRange),
				0,
				Random.Range(-wanderRange, wanderRange)
				);
			return mySpawn.transform.position + inRangeOffset;
		}
	}

	public bool IsAngry => state is Fight;

	private void Awake()
	{
		projectileSystem = FindObjectOfType<ProjectileSystem>();
		enemySystem = FindObjectOfType<EnemySystem>();
		navAgent = GetComponent<NavMeshAgent>();
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Data has to be set before EnterState, because Idle.Enter reads MoveSpeed, and enemySystem
	/// comes from Awake.
	/// </summary>
	public void Init(EnemySpawner owner, EnemyData data)
	{
		enemySystem.Add(this);

		Data = data;
		name = data.name;
		mySpawn = owner;

		health = Data.MaxHealth;
		StatusBar.SetText($"{data.Level}");

		animator.runtimeAnimatorController = data.AnimatorController;

		gameObject.SetActive(true);
		EnterState(State.Idle);
	}

	public void Clean()
	{
		// Entering Pooled first runs the current state's Exit, for example un-stopping a fighting
		// agent, before the object is deactivated.
		EnterState(State.Pooled);
		gameObject.SetActive(false);
		enemySystem.Remove(this);
	}

	public void Tick()
	{
		animator.SetFloat("Speed", navAgent.velocity.sqrMagnitude);
		state.Tick(this);
		// A positive HurtTime marks a pending flash, and 0.1 s after the hit, renderers still on
		// HurtMaterial get their original material back.
		if(HurtTime > 0 && Time.time > HurtTime && OriginalMaterial)
		{
			HurtTime = -1;
			SetAllMaterials(OriginalMaterial, HurtMaterial);
		}
	}

	private void HandleSpriteFlipping()
	{
		// The sign of the x scale holds the flip, so the scale is negated only when the wanted
		// facing and the current facing differ.
		if(SpriteShouldBeFlipped == SpriteIsFlipped) { return; }
		var scale = GraphicsTransform.localScale;
		scale.x *= -1;
		GraphicsTransform.localScale = scale;
	}

	public void FireProjectile()
	{
		if(projectileSystem == null)
		{
			projectileSystem = FindObjectOfType<ProjectileSystem>();
		}

		if (player == null) { return; }
		if (state is Dead) { return; }

		// The direction is passed unnormalized, and ProjectileSystem normalizes it.
		projectileSystem.EnemyFire(projectileSpawn.position, player.CenterPosition - projectileSpawn.transform.position, Data.AttackInfo);
	}

	public void FootHitGround()
	{
		FootstepParticle?.Play(transform.position);
	}

	public void EngagePlayer(Player player)
	{
		// A homeward enemy ignores this call, though Hurt and Agro still pull it into a fight.
		if(state is Return) { return; }
		EnterState(new Fight());
	}

	public Vector3 GetPosition() => transform.position;

	public void Hurt(int amount)
	{
		if(amount < 1) { return; }
		if (state is Dead) { return; }
		if (!(state is Fight))
		{
			EnterState(new Fight());
		}
		// Damage is clamped to the remaining health, so health 7 hit for 20 takes 7 and stops at
		// 0.
		amount = health >= amount ? amount : health;
		health -= amount;
		StatusBar.SetBarValue(LifePercent);
		// Relies on Fight.Enter having filled player. Experience is the damage divided by 10 and
		// truncated, with a minimum of 1, so 25 gives 2 and 7 gives 1.
		player.AddCombatExp(Mathf.Max((int)(amount / 10f), 1));
		HurtTime = Time.time + 0.1f;
		SetAllMaterials(HurtMaterial, OriginalMaterial);
		GetComponent<HitFeedback>().enabled = true;

		if (health == 0)
		{
			player.AddCombatExp(Data.KillExp);
			EnterState(State.Dead);

			// The material is restored at once on death rather than after the 0.1 s flash.
			if (OriginalMaterial)
			{
				SetAllMaterials(OriginalMaterial, HurtMaterial);
			}

			PlayGamesPlatform.Instance.Events?.IncrementEvent(SlimesSlayedEventId, 1);
			DebugText.ReportEventCount(SlimesSlayedEventId);
		}
	}

	public void Agro()
	{
		if (!(state is Fight))
		{
			EnterState(new Fight());
		}
	}

	/// <summary>
	/// On the first call OriginalMaterial is null, so the first renderer's shared material is
	/// recorded and later renderers are swapped only if they share it. After that, only renderers
	/// currently on previousMaterial change, and a null previousMaterial changes all of them.
	/// </summary>
	private void SetAllMaterials(Material material, Material previousMaterial = null)
	{
		var renderers = GetComponentsInChildren<SpriteRenderer>();

		for (var i = 0; i < renderers.Length; i++)
		{
			if (OriginalMaterial == null)
			{
				OriginalMaterial = renderers[i].sharedMaterial;
				previousMaterial = renderers[i].sharedMaterial;
			}
			else if (previousMaterial && renderers[i].sharedMaterial != previousMaterial)
			{
				continue;
			}

			renderers[i].sharedMaterial = material;
		}
	}

	public void DropLoot()
	{
		StartCoroutine(DropSequnce());
	}

	private System.Collections.IEnumerator DropSequnce()
	{
		var cooldown = 0.25f;
		// A null list makes the lifted comparison false, so its loop is skipped.
		for(var i = 0; i < Data.CommonLoot?.Count; i++)
		{
			var min = Data.CommonLoot[i].MinMaxCount.x;
			var max = Data.CommonLoot[i].MinMaxCount.y;
			// The integer Range excludes its maximum, hence the +1, so MinMaxCount (1, 3) yields 1
			// to 3 pickups.
			var count = UnityEngine.Random.Range(min, max + 1);

			for(var j = 0; j < count; j++)
			{
				var pickup = Instantiate(PickupPrefab, this.transform.position, Quaternion.identity);
				pickup.items = new Item(Data.CommonLoot[i].LootType);
				yield return new WaitForSeconds(cooldown);
				// The gap between drops shrinks by 0.05 s per pickup to a floor of 0.1 s: 0.25,
				// 0.2, 0.15, 0.1, 0.1.
				cooldown = Mathf.Max(cooldown - 0.05f, 0.1f);
			}
		}

		for(var i = 0; i < Data.RareLoot?.Count; i++)
		{
			var roll = UnityEngine.Random.Range(0f, 100f);
			// Chance works as a percentage, so 25 drops on about one roll in four.
			if(roll < Data.RareLoot[i].Chance)
			{
				var pickup = Instantiate(PickupPrefab, this.transform.position, Quaternion.identity);
				pickup.items = new Item(Data.RareLoot[i].LootType);
				yield return new WaitForSeconds(cooldown);
				cooldown = Mathf.Max(cooldown - 0.05f, 0.1f);
			}
		}
	}

	private void EnterState(State newState)
	{
		// The null checks let the first call, when there is no state yet, skip Exit.
		state?.Exit(this);
		state = newState;
		state?.Enter(this);
	}
}
