/*
 * Runs an NPC's quest chain through a state machine of shared State instances. Idle starts the
 * current quest on interaction, and Intro prints its intro lines with pacing. WaitingForStuff
 * checks the tasks on each interaction and then pays out, and RewardingPlayer prints the outro
 * before advancing QuestIndex and returning to Intro. Text goes through a FloatyText writer, with
 * dynamicCooldown and lastMessageTimestamp spacing the lines. Progress is kept by registering a
 * QuestStateTask with the task manager, and LoadState restores it from the task stored under this
 * object's detail id, falling back to the first quest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames.BasicApi.Events;
using GooglePlayGames;

public class QuestGiver : MonoBehaviour, IInteractable
{
    #region State

    private abstract class State
    {
        public static State Idle = new Idle();
        public static State Intro = new Intro();
        public static State WaitingForStuff = new WaitingForStuff();
        public static State RewardingPlayer = new RewardingPlayer();

        public virtual void Interact(QuestGiver npc)
        {
        }

        public virtual void Update(QuestGiver npc)
        {
        }
    }

    /// <summary>
    /// In this state, the npc just waits for an interaction to
    /// start a quest dialog.
    /// </summary>
    private class Idle : State
    {
        public override void Interact(QuestGiver npc)
        {
            // Starts the quest only while one remains. Otherwise it shows a random no-quest line,
            // but only when nothing is displayed at the moment.
            if (npc.QuestIndex < npc.Quests.Count)
            {
                npc.currentLine = 0;
                npc.textWriter.Clear();
                npc.state = State.Intro;
                npc.questInProgress = true;
            }
            else if (npc.textWriter.LineCount() == 0)
            {
                npc.textWriter.WriteLine(npc.NoQuestAvailableLine.GetRandom(), npc.LineDuration);
            }
        }
    }

    /// <summary>
    /// In this state, the npc says it's problem to the player
    /// (timed lines with cooldowns).
    /// </summary>
    private class Intro : State
    {
        public override void Update(QuestGiver npc)
        {
            // Returns to Idle when no quest remains, as happens after RewardingPlayer moves past
            // the last one.
            if (npc.QuestIndex >= npc.Quests.Count)
            {
                npc.state = State.Idle;
                return;
            }

            // We don't wanna skip lines. The player has to be able to read lines.
            if (Time.time < npc.dynamicCooldown + npc.lastMessageTimestamp)
            {
                return;
            }

            if (npc.currentLine < npc.CurrentQuest.IntroLines.Count)
            {
                // Spam protection / More natural pacing between lines.
                npc.lastMessageTimestamp = Time.time;

                var introLine = npc.CurrentQuest.IntroLines[npc.currentLine];
                npc.textWriter.WriteLine(introLine, npc.LineDuration);

                // The pause before the next line grows with its length: a 36-character line waits
                // 1 + 36/18 = 3 seconds.
                npc.dynamicCooldown = 1.0f + introLine.Length / 18f;

                npc.currentLine++;
            }
            else
            {
                // State what the player has to do.
                npc.textWriter.WriteLine(npc.CurrentQuest.QuestInProgressLine);
                npc.textWriter.WriteLine(npc.CurrentQuest.Tasks);

                npc.state = WaitingForStuff;
            }
        }

        public override void Interact(QuestGiver npc)
        {
            // Cooldown to prevent quest skipping.
            npc.dynamicCooldown = 0.8f;
        }
    }

    private class WaitingForStuff : State
    {
        public override void Interact(QuestGiver npc)
        {
            // Wants stuff, gets stuff
            if (npc.CurrentQuest.TasksDone())
            {
                npc.textWriter.Clear();
                npc.currentLine = 0;
                npc.state = RewardingPlayer;

                // Removes items once per task entry, taken from the same list that TasksDone just
                // checked.
                if (npc.CurrentQuest.TakeTaskItems)
                {
                    foreach (var item in npc.CurrentQuest.Tasks)
                    {
                        Services.Inventory.Remove(item);
                    }
                }

                npc.StartCoroutine(npc.HandOutRewards(npc.CurrentQuest));
                // Saves the next quest index as a task tied to this NPC, so a reload resumes after
                // this quest.
                Services.TaskManager.AddTask(new QuestStateTask(npc, npc.QuestIndex + 1));

                // Reports completion to Google Play Games events; the ?. skips the call when
                // Events is null.
                PlayGamesPlatform.Instance.Events?.IncrementEvent("QUEST_COMPLETED_EVENT_ID", 1);
                DebugText.ReportEventCount("QUEST_COMPLETED_EVENT_ID");
            }
        }
    }

    /// <summary>
    /// While in this state, the npc chats while rewarding the player.
    /// </summary>
    private class RewardingPlayer : State
    {
        public override void Update(QuestGiver npc)
        {
            if (Time.time < npc.dynamicCooldown + npc.lastMessageTimestamp)
            {
                return;
            }

            if (npc.currentLine < npc.CurrentQuest.OutroLines.Count)
            {
                npc.lastMessageTimestamp = Time.time; // Clicking too fast

                var outroLine = npc.CurrentQuest.OutroLines[npc.currentLine];
                npc.textWriter.WriteLine(outroLine, npc.LineDuration);

                // Outro pacing: a 20-character line waits 0.5 + 20/10 = 2.5 seconds.
                npc.dynamicCooldown = 0.5f + outroLine.Length / 10f;

                npc.currentLine++;
            }
            else
            {
                npc.currentLine = 0;
                // Advances to the next quest and goes straight to Intro, so the next intro begins
                // without another interaction, or Intro falls to Idle if none remains.
                npc.QuestIndex++;

                npc.state = Intro;
            }
        }
    }

    private State state = State.Idle;
    #endregion State

    // =====================================

    public int QuestIndex;
    public List<Quest> Quests;

    public FloatyText textWriter;
    public float LineDuration;
    public ItemPickup PickupPrefab;

    public List<string> NoQuestAvailableLine;
    public AudioClipGroup QuestCompleted;
    public ParticleGroup CompletedParticle;

    private float dynamicCooldown;
    private float lastMessageTimestamp;

    private int currentLine;

    /// <summary>
    /// Set when a quest starts. While it is true, OnEnable skips reloading, so re-enabling the
    /// object keeps the running dialogue.
    /// </summary>
    private bool questInProgress;


    private Quest CurrentQuest
    {
        get { return Quests[QuestIndex]; }
    }

    /// <summary>
    /// OnEnable runs before Start on first activation, so the first activation calls LoadState
    /// twice.
    /// </summary>
    private void OnEnable()
    {
        if (questInProgress)
        {
            return;
        }

        LoadState();
    }

    private void Start()
    {
        LoadState();
    }

    private void Update()
    {
        state.Update(this);
    }

    // =====================================
    // Save Integration
    // =========================

    public void LoadState()
    {
        // Requires an IdentifiedMapDetail on the same object, because the saved task is looked up
        // by its DetailId.
        var loadedTask = Services.TaskManager.GetTask(GetComponent<IdentifiedMapDetail>().DetailId);

        if (loadedTask is QuestStateTask task)
        {
            task.npc = this;
            // The restored task is given this NPC before it loads the index.
            task.LoadQuestIndex();
        }
        else
        {
            SetQuestIndex(0);
        }
    }

    /// <summary>
    /// Resets to Idle and clears the text. If the index is in range, it shows the pre-interaction
    /// line with no timeout and no sound.
    /// </summary>
    public void SetQuestIndex(int questIndex)
    {
        QuestIndex = questIndex;
        state = State.Idle;
        textWriter.Clear();

        if (questIndex < Quests.Count)
        {
            textWriter.WriteLine(CurrentQuest.PreInteractionLine, 0f, true);
        }
    }

    // =====================================
    // IInteractable
    // =========================

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    /// <summary>
    /// Forwards to the current state; the result is always Done.
    /// </summary>
    public InteractionResult Interact()
    {
        state.Interact(this);

        return InteractionResult.Done;
    }

    public InteractionResult AddProgress(Player player)
    {
        return InteractionResult.Done;
    }

    public Object HighlightTarget()
    {
        return GetComponent<SpriteRenderer>();
    }

    public void AnimateFeedback()
    {
    }

    InteractionResult IInteractable.GetType()
    {
        return InteractionResult.Done;
    }

    /// <summary>
    /// Plays the sound and particle when they are set, waits half a second, then spawns one pickup
    /// per unit of each reward, 0.175 seconds apart. For rewards of 3 and 2 items that is five
    /// pickups spread over about 0.875 seconds.
    /// </summary>
    private IEnumerator HandOutRewards(Quest quest)
    {
        if (QuestCompleted != null)
        {
            QuestCompleted.Play(transform);
        }

        if (CompletedParticle != null)
        {
            CompletedParticle.Play(transform, Vector3.zero, 0);
        }

        yield return new WaitForSeconds(0.5f);

        foreach (var reward in quest.Rewards)
        {
            for (var i = 0; i < reward.amount; i++)
            {
                var pickup = Instantiate(PickupPrefab, transform.position, Quaternion.identity);

                pickup.items = new Item(reward.Type);
                yield return new WaitForSeconds(0.175f);
            }
        }
    }
}
