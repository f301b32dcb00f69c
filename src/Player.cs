/*
 * Central player component that rebuilds combat stats from base values, gear, skill levels and
 * timed buffs, keeps health clamped to the life stat, and runs hurt, regen, death and respawn.
 * UpdateStats is the hub: each rebuild re-clamps health and pushes range, move speed and attack
 * cooldown into the other modules. Death starts when SetLife reaches zero, and Respawn runs three
 * seconds later, restoring full life at the respawn point with the shortest NavMesh path. Start
 * runs UpdateStats before loading saved health, so the saved value is clamped against the full
 * life stat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;

public class Player : MonoBehaviour
{
    #region fields
    #region settings
    #endregion
    #region references

    [Header("Player Modules")]
    public PlayerTargeting Targeting;
    public PlayerEquipment Equipment;
    public ItemCollector Collector;
    public PlayerAttacking Attacking;
    public PlayerMovement Movement;
    public StatusBar StatusBar;
    public FloatyText Writer;

    [Header("Events")]
    public GameEvent PlayerStatsUpdated;

    [Header("Effects")]
    public Animator MyAnimator;
    public AudioClipGroup HurtSound;
    public ParticleGroup HurtParticle;
    public Material HurtMaterial;
    public AudioClipGroup DeathSound;
    public ParticleGroup DeathParticle;
    #endregion
    #region state data
    private int health;
    private float regenTimeStamp;
    private int regenAmount = 1;
    private float regenCooldown = 10;
    private Dictionary<StatType, CombatStat> stats = new Dictionary<StatType, CombatStat>();
    private List<TimedBonus> buffs;
    private CombatStat baseLife = new CombatStat() { Type = StatType.Life, AddedValue = 10 };
    private CombatStat baseAttack = new CombatStat() { Type = StatType.Damage, AddedValue = 1 };

    //Effects
    private float HurtTime = -1f;
    public float LineDuration;
    private string previousLine;
    private float previousLineTimestamp;
    private Material defaultMaterial;
    private SpriteRenderer[] allRenderers;
    #endregion
    #endregion
    #region properties
    public Vector3 CenterPosition => Targeting.transform.position + new Vector3(0, 0.6f, 0.3f);
    public List<CombatStat> Stats => stats.Values.ToList();

    public bool IsDead => MyAnimator.GetBool("Dead");

    #endregion

    public event Action<int> HealthUpdate;

    #region methods
    private void Awake()
    {
        Movement = GetComponentInChildren<PlayerMovement>();

        buffs = new List<TimedBonus>();

        //base stats
        AddStat(baseLife);
        // Only base life exists at this point, so health starts at 10.
        SetLife(stats[StatType.Life].EffectiveValue);

        allRenderers = GetComponentsInChildren<SpriteRenderer>();
        defaultMaterial = allRenderers[0]?.sharedMaterial;
    }

    private void Start()
    {
        UpdateStats();
        // This must follow UpdateStats because SetLife clamps to the current max life; with only
        // the base 10, a saved 25 would be cut to 10.
        SetLife(Services.Profile.SavedHP);

        //set lazy value
        StatusBar.MoveLazyToQuick();

        Services.Profile.LevelGained += OnSkillLevelUp;
    }

    private void OnSkillLevelUp(PlayerSkill skill)
    {
        UpdateStats();
    }

    private void Update()
    {
        // Reverts the hurt flash once its 0.1 second window has passed; -1 marks that no flash is
        // pending.
        if (HurtTime > 0 && Time.time > HurtTime)
        {
            HurtTime = -1;
            SetAllMaterials(defaultMaterial);
        }

        // The loop runs backwards so removing an expired buff doesn't skip the next one, and each
        // removal triggers a full stat rebuild.
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            var curBonus = buffs[i];
            if (curBonus.EndTime < Time.time)
            {
                buffs.Remove(curBonus);
                UpdateStats();
            }
        }

        RegenLife();

        if (Input.GetKeyDown("q"))
        {
            ScreenCapture.CaptureScreenshot("E:/Projects/Mobile/Crafter/Marketing/Screenshot_" + Time.timeSinceLevelLoad + ".png");
        }
    }

   

    private void RegenLife()
    {
        // Heals 1 point every 10 seconds of game time, and a dead player gets nothing because Heal
        // refuses.
        if (Time.time > regenTimeStamp + regenCooldown)
        {
            regenTimeStamp = Time.time;
            Heal(1);
        }
    }

    public void RegenForSeconds(int seconds)
    {
        // Converts elapsed seconds into whole regen ticks: 35 seconds gives 3 points.
        int regenTick = (int)(seconds / regenCooldown);
        Heal(regenTick);
    }

    public void Hurt(int damage)
    {
        // Damage is at least 1 both before and after armor: 5 damage against armor 7 still deals
        // 1.
        if (damage < 1)
        {
            damage = 1;
        }

        if (health == 0)
        {
            return;
        }

        int armor = GetValue(StatType.Armor);
        damage = Mathf.Max(damage - armor, 1);

        HurtSound?.Play(transform);
        HurtParticle?.Play(transform);

        SetLife(health - damage);
        Equipment.DamageArmors(1);
        // Update restores the default material after this 0.1 second flash.
        HurtTime = Time.time + 0.1f;
        SetAllMaterials(HurtMaterial);
    }

    public void Heal(int amount)
    {
        // A dead player is not healed before Respawn restores full life.
        if (amount < 1 || IsDead)
        {
            return;
        }

        SetLife(health + amount);
    }

    public void WriteLine(string[] lines)
    {
        if (lines.Length <= 0)
        {
            return;
        }

        WriteLine(lines[UnityEngine.Random.Range(0, lines.Length)]);
    }

    public void WriteLine(string line)
    {
        if (!Writer)
        {
            return;
        }

        // The same line is not rewritten while it is still showing; a different line, or an
        // expired duration, lets it through.
        if (previousLine != line || Time.time > previousLineTimestamp + LineDuration)
        {
            Writer.WriteLine(line, LineDuration);
            previousLine = line;
            previousLineTimestamp = Time.time;
        }
    }

    public void SetAllMaterials(Material material)
    {
        for (int i = 0; i < allRenderers.Length; i++)
        {
            allRenderers[i].sharedMaterial = material;
        }
    }

    private void Die()
    {
        // IsDead reads this animator flag, so it guards Heal and SetLife against repeated deaths
        // until Respawn clears it.
        MyAnimator.SetBool("Dead", true);

        //Reset other possible animation states
        MyAnimator.ResetTrigger("Hit");

        //Disable targeting
        Targeting.Target = null;
        Targeting.Interactable = null;
        Targeting.enabled = false;
        Movement.Stop();
        Collector.Deactive();

        // Death costs a tenth of carried item units and a tenth of essence, using integer
        // division, so 25 essence loses 2.
        Services.Inventory.DropRandomItems(0.1f, transform.position);

        DeathSound?.Play(transform);
        DeathParticle?.Play(transform);

        Services.Profile.RemoveEssence(Services.Profile.Essence / 10);

        // Invoke calls Respawn by name, so renaming that method stops respawning.
        Invoke("Respawn", 3f);

        PlayGamesPlatform.Instance.Events?.IncrementEvent("YOUR_DEATH_EVENT_ID", 1);
        DebugText.ReportEventCount("YOUR_DEATH_EVENT_ID");
    }

    private void Respawn()
    {
        MyAnimator.ResetTrigger("Hit");
        MyAnimator.SetBool("Dead", false);

        //reset targeting
        Targeting.enabled = true;

        SetLife(stats[StatType.Life].EffectiveValue);

        var respawnLocations = GameObject.FindGameObjectsWithTag("PlayerRespawn");
        // Picks the tagged respawn point whose NavMesh path from the death position has the
        // smallest SqrLength.
        float shortestSqrPath = Mathf.Infinity;
        int shortestPathIndex = 0;
        for(int i= 0; i < respawnLocations.Length; i++)
        {
            var path = new UnityEngine.AI.NavMeshPath();
            UnityEngine.AI.NavMesh.CalculatePath(transform.position, respawnLocations[i].transform.position, UnityEngine.AI.NavMesh.AllAreas, path);
            var sqrPath = path.SqrLength();
            if(sqrPath < shortestSqrPath)
            {
                shortestSqrPath = sqrPath;
                shortestPathIndex = i;
            }
        }

        // With no tagged points the index stays 0 and 0 < 0 is false, so the object named Spawn is
        // used instead.
        if(shortestPathIndex < respawnLocations.Length)
        {
            Movement.Warp(respawnLocations[shortestPathIndex].transform.position);
        }
        else
        {
            Movement.Warp(GameObject.Find("Spawn").transform.position);
        }

        Collector.Activate();

        Services.WorldManager.ResetWorld();
    }

    public void SetLife(int value)
    {
        // Does nothing until a life stat exists, since max health comes from it.
        if (!stats.ContainsKey(StatType.Life))
        {
            return;
        }

        // Health is kept between 0 and max life, and reaching 0 triggers death once.
        health = Mathf.Clamp(value, 0, stats[StatType.Life].EffectiveValue);
        // The bar shows a fraction of max life: 7 of 10 gives 0.7.
        StatusBar.SetBarValue((float)health / stats[StatType.Life].EffectiveValue);
        HealthUpdate?.Invoke(health);

        // Only reaching zero on a living player starts death, so Die runs once per life.
        if (health == 0 && !IsDead)
        {
            Die();
        }
    }

    public void UpdateStats()
    {
        stats.Clear();

        //calculate stats

        AddStat(baseLife);
        AddStat(baseAttack);

        var gearStats = Services.Equipment.GetStats();
        for (int i = 0; i < gearStats.Count; i++)
        {
            AddStat(gearStats[i]);
        }

        var skillStats = Services.Profile.GetStats();
        for (int i = 0; i < skillStats.Count; i++)
        {
            AddStat(skillStats[i]);
        }

        for (int i = 0; i < buffs.Count; i++)
        {
            AddStat(buffs[i].bonus);
        }

        // Re-clamps current health, which matters when a removed buff or item lowers max life.
        SetLife(health);

        //set attack range
        bool hasRange = stats.TryGetValue(StatType.AttackRange, out var value);
        // Range is AttackRange divided by 10 with a floor of 1.5: 25 gives 2.5, while 10 would
        // give 1.0 and becomes 1.5.
        Targeting.Range = hasRange ? Mathf.Max(value.EffectiveValue / 10f, 1.5f) : 1.5f;

        //set move speed
        var moveSpeed = GetValue(StatType.MovementSpeed);
        // Movement takes the raw stat value; the attack cooldown that follows is 1.2 seconds
        // divided by (1 + AttackSpeed / 100), so 50 attack speed gives 0.8 seconds.
        Movement.SetSpeed(moveSpeed);

        //set attack speed
        Attacking.cooldown = 1.2f / (1f + (GetValue(StatType.AttackSpeed) * .01f));

        PlayerStatsUpdated.Raise(this);
    }

    private void AddStat(CombatStat value)
    {
        if (value == null)
        {
            return;
        }

        // The first stat of a type is stored as given, and later ones go through +, which builds a
        // new object, so base, gear and buff stats are never modified in place.
        if (!stats.ContainsKey(value.Type))
        {
            stats.Add(value.Type, value);
        }
        else
        {
            stats[value.Type] += value;
        }
    }

    public int GetValue(StatType type)
    {
        if (!stats.ContainsKey(type))
        {
            return 0;
        }

        return stats[type].EffectiveValue;
    }

    public int GetHealth()
    {
        return health;
    }

    /// <summary>
    /// A new buff replaces any buff of the same type instead of stacking, and its timer starts from
    /// now.
    /// </summary>
    public void AddBuff(CombatStat stat, float duration)
    {
        //remove current buff
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            var curBuff = buffs[i];
            if (curBuff.bonus.Type != stat.Type)
            {
                continue;
            }

            buffs.Remove(curBuff);
        }

        buffs.Add(new TimedBonus()
        {
            bonus = stat,
            EndTime = Time.time + duration
        });


        UpdateStats();
    }

    public void AddCombatExp(int value)
    {
        if (value <= 0)
        {
            return;
        }

        Services.Profile.AddExp(Equipment.WeaponCombatSkill, value);
    }

    /// <summary>
    /// Only returns level if skill is found
    /// </summary>
    public int GetSkillLevel(SkillType skillType)
    {
        var foundSKill = Services.Profile.GetSkill(skillType);
        return foundSKill?.Level ?? 0;
    }
    #endregion
}

/// <summary>
/// Pairs a stat bonus with the Time.time at which Update removes it.
/// </summary>
public class TimedBonus
{
    public float EndTime;
    public CombatStat bonus;
}
