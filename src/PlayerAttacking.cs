/*
 * Runs the player's attacks in two steps: Tick checks target, cooldown and range and starts the
 * fitting attack animation, then Fire spawns the projectile, spends ammo and wears the weapon. The
 * cooldown is set from outside by the player's stat rebuild.
 */
using System;
using UnityEngine;

public class PlayerAttacking : MonoBehaviour
{
    #region fields
    #region settings
    public float cooldown;
    public ProjectileInfo UnarmedProjectile;
    private ProjectileInfo WeaponProjectile;

    public Enemy Target;
    /// <summary>
    /// Stamped only in Fire, so the cooldown counts from the shot rather than from the start of the
    /// animation.
    /// </summary>
    private float lastAttackTime;
    #endregion
    #region references
    [Header("References")]
    private ProjectileSystem projectileSystem;
    public PlayerTargeting playerTargeting;
    public Player player;
    public Animator animator;
    public Transform Weapon;

    [Header("Game Events")]
    public GameEvent HighlightEvent;
    #endregion 
    #endregion 
    #region properties
    public float Range => playerTargeting.Range;

    private float sqrRange => Range * Range;
    #endregion 
    #region methods
    private void Start()
    {
        projectileSystem = FindObjectOfType<ProjectileSystem>();
        if(projectileSystem == null)
        {
            // Without a projectile system there is nothing to fire through, so the component turns
            // itself off.
            enabled = false;
        }
    }

    public void Tick()
    {
        if(Target == null)
        {
            return;
        }

        if(Time.time < lastAttackTime + cooldown)
        {
            return;
        }

        var sqrDistance = Vector3.SqrMagnitude(transform.position - Target.transform.position);
        if(sqrDistance > sqrRange)
        {
            return;
        }

        //start our attack animation
        animator.speed = 1 + (player.GetValue(StatType.AttackSpeed) * .005f);
        // Animator speed rises half a percent per point of AttackSpeed, so 50 gives 1.25; ranged
        // weapons take priority over heavy ones when choosing the trigger.
        if (player.Equipment.HasRangedWeapon)
        {
            animator.SetTrigger("Fire");
        }
        else if(player.Equipment.HasHeavyWeapon)
        {
            animator.SetTrigger("HeavyAttack");
        }
        else
        {
            animator.SetTrigger("Attack");
        }

        HighlightEvent.Raise(null);
    }

    public void Fire()
    {
        if (Target == null)
        {
            return;
        }

        if (player.Equipment.HasRangedWeapon)
        {
            // Without ammo the shot is dropped before the cooldown stamp, so Tick may start
            // another attempt right away.
            if (!player.Equipment.TrySpendAmmo())
            {
                return;
            }
        }

        var difference = Target.GetPosition() - transform.position;

        //firing, so mark timestamp
        lastAttackTime = Time.time;

        //gen projectile
        ProjectileInfo projectileToUse = WeaponProjectile ?? UnarmedProjectile;
        // Radial shots start at the player's center and others at the weapon transform; the
        // weapon's projectile is used if set, else the unarmed one.
        Vector3 spawnPoint = projectileToUse.Type == ShotType.Radial ? player.CenterPosition : Weapon.position;
        projectileSystem.PlayerFire(spawnPoint, difference, projectileToUse, player.GetValue(StatType.Damage));

        player.Equipment.DamageWeapon(1);

        //consume animation states
        animator.ResetTrigger("Attack");
        // Clearing all three triggers stops a trigger set again by repeated Ticks from starting a
        // second swing.
        animator.ResetTrigger("HeavyAttack");
        animator.ResetTrigger("Fire");
    }

    public bool VectorInRange(Vector3 position)
    {
        return Vector3.SqrMagnitude(transform.position - position) <= sqrRange;
    }

    public void SetWeaponProjectile(ProjectileInfo info)
    {
        WeaponProjectile = info;
    }
    #endregion
}
