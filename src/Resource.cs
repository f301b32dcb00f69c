/*
 * Harvestable object on the map. Interact returns the tool needed, or, while depleted, writes the
 * time left until respawn. Each AddProgress hit adds to a 0 to 100 progress total. At 100,
 * CollectResource spawns pickups, grants experience, schedules a ResourceRespawnTask keyed by the
 * detail Id and reports a Play Games event. Respawn and SetAsDepleted switch the sprite, shadow
 * and colliders. OnEnable and Start look up a pending task so the object stays depleted after
 * being reloaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GooglePlayGames;

public class Resource : MonoBehaviour, IInteractable, IProgressable
{
    public ItemType ItemType;
    public int count;
    
    public GameEvent ProgressUpdate;
    public List<Sprite> Sprites;
    public Sprite DepletedSprite;

    public ItemPickup PickupPrefab;
    public StatType InteractionStat;
    public InteractionResult Tool;
    public SkillType Skill;
    public int ResourceArmor;
    public int ExpAmount;

    public int SecondsToRespawn;


    public AudioClipGroup HitSound;
    public AudioClipGroup DestroySound;
    public AudioClipGroup RespawnSound;

    public ParticleGroup HitParticle;
    public ParticleGroup DestroyParticle;
    
    [Header("References")]

    public Shadows Shadow;
    public HitFeedback Feedback;
    public SpriteRenderer Renderer;
    public List<Collider> Colliders;

    public Collider DepletedCollider;
    /// <summary>
    /// Read from IdentifiedMapDetail on the same object; this Id is the key under which respawn
    /// tasks are stored and found.
    /// </summary>
    private string Id => GetComponent<IdentifiedMapDetail>().DetailId;


    private int progress;
    private const int TotalProgress = 100; 

    private const string ChoppedTreesEventId = "YOUR_PLAY_GAMES_EVENT_ID";

    private bool depleted;

    private void OnEnable()
    {
        // The object is first reset to its full state; a pending task then overrides that with the
        // depleted state.
        Respawn();

        var task = Services.TaskManager.GetTask(Id) as ResourceRespawnTask;

        if (task != null)
        {
            // The pending task is pointed at this instance, which may be a newly loaded copy of
            // the object.
            task.Resource = this;
            SetAsDepleted();
        }
    }

    private void Start()
    {
        Renderer.sprite = Sprites.GetRandom();
        Shadow.enabled = true;
        
        var task = Services.TaskManager.GetTask(Id) as ResourceRespawnTask;

        if (task != null)
        {
            task.Resource = this;
            SetAsDepleted();
        }
    }
    
    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public InteractionResult Interact()
    {
        if (depleted)
        {
            var player = FindObjectOfType<Player>();
            var task = Services.TaskManager.GetTask(Id) as ResourceRespawnTask;

            if (task != null)
            {
                // Example: a 90-minute task started 30 minutes ago leaves 1h 0m 0s, printed as
                // "Respawns in 1h ". Parts that are zero are left out.
                var timeLeft = (task.StartTime + task.Duration) - DateTime.Now;

                var hours = "";
                var min = "";
                var sec = "";

                if (timeLeft.Hours > 0)
                {
                    hours = timeLeft.Hours + "h ";
                }

                if (timeLeft.Minutes > 0)
                {
                    min = timeLeft.Minutes + "m ";
                }

                if (timeLeft.Seconds > 0)
                {
                    sec = timeLeft.Seconds + "s";
                }
                
                player?.WriteLine("Respawns in " + hours + min + sec);   
            }
            
            // While depleted, the interaction ends immediately with no work done.
            return InteractionResult.Done;
        }

        return Tool;
    }

    public InteractionResult AddProgress(Player player)
    {
        // Each hit adds stat minus armor; with stat 30 and armor 10, five hits reach 100. A hit
        // too weak to add anything takes nothing away.
        var progressDelta = player.GetValue(InteractionStat) - ResourceArmor;
        progress += Mathf.Max(progressDelta, 0);
        
        ProgressUpdate.Raise(this);
        AnimateFeedback();

        // The final hit plays the destroy effects in place of the hit effects.
        if (progress >= TotalProgress)
        {
            CollectResource();

            DestroySound?.Play();
            DestroyParticle?.Play(transform.position);
            
            return InteractionResult.Done;
        }

        HitSound?.Play();
        HitParticle?.Play(transform.position);

        // This is reported after the hit effects, so a hit that is too weak still gives feedback.
        if (progressDelta <= 0)
            return InteractionResult.StrengthTooLow;
        
        return Tool;
    }

    public UnityEngine.Object HighlightTarget()
    {
        return Renderer;
    }

    public void AnimateFeedback()
    {
        Feedback.enabled = true;
    }

    private void CollectResource()
    {
        SetAsDepleted();

        // Spawns count pickups, each holding a single item of ItemType.
        for (int i = 0; i < count; i++)
        {
            var pickup = Instantiate(PickupPrefab, transform.position, Quaternion.identity);
            pickup.items = new Item(ItemType);
        }
        
        Services.Profile.AddExp(Skill, ExpAmount);
        Services.TaskManager.AddTask(new ResourceRespawnTask(this, SecondsToRespawn));

        // The null-conditional operator skips the report when Events is null.
        PlayGamesPlatform.Instance.Events?.IncrementEvent(ChoppedTreesEventId, 1);
        DebugText.ReportEventCount(ChoppedTreesEventId);
    }

    public string GetWorkName()
    {
        return $"Collecting {ItemType.name}";
    }

    public float GetProgress()
    {
        // Progress can overshoot; for example, 90 + 20 = 110 is clamped to 1.
        return Mathf.Clamp01(progress / (float)TotalProgress);
    }

    [ContextMenu("Respawn")]
    public void Respawn()
    {
        Renderer.sprite = Sprites.GetRandom();
        AnimateFeedback();
        depleted = false;
        
        Shadow.Show();
        
        UpdateColliders();
    }

    [ContextMenu("Deplete")]
    public void SetAsDepleted()
    {
        // Progress is reset here, so harvesting starts from zero after a respawn.
        progress = 0;
        depleted = true;
        Renderer.sprite = DepletedSprite;
        
        Shadow.Hide();
        
        UpdateColliders();
    }
    
    private void UpdateColliders()
    {
        // Without a DepletedCollider, the regular colliders are left as they are in both states.
        if (DepletedCollider == null)
            return;
        
        foreach (var col in Colliders)
        {
            col.enabled = !depleted;
        }
        
        DepletedCollider.enabled = depleted;
    }

    /// <summary>
    /// Explicit interface implementation keeps this separate from object.GetType.
    /// </summary>
    InteractionResult IInteractable.GetType()
    {
        return Tool;
    }
}
