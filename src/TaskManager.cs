using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one task per map detail id, runs the ones that are due as frames pass, and saves and
/// loads them with the profile.
/// </summary>
public class TaskManager : MonoBehaviour
{
    private readonly Dictionary<string, GameTask> tasks = new Dictionary<string, GameTask>();
    private readonly List<GameTask> dueTasks = new List<GameTask>();

    private void Awake()
    {
        Services.TaskManager = this;
    }

    private void Update()
    {
        var now = DateTime.Now;
        foreach (var task in tasks.Values)
        {
            if (task.IsDue(now))
            {
                dueTasks.Add(task);
            }
        }

        // Dropped before running, so a task may add a new one under the same id.
        foreach (var task in dueTasks)
        {
            tasks.Remove(Key(task.Id));
            task.Run();
        }
        dueTasks.Clear();
    }

    /// <summary>
    /// The task kept under the given map detail id, or null.
    /// </summary>
    public GameTask GetTask(string id)
    {
        tasks.TryGetValue(Key(id), out var task);
        return task;
    }

    /// <summary>
    /// Replaces a task already kept under the same id.
    /// </summary>
    public void AddTask(GameTask task)
    {
        tasks[Key(task.Id)] = task;
    }

    public List<SavedTask> GetSaveData()
    {
        var saved = new List<SavedTask>();
        foreach (var task in tasks.Values)
        {
            saved.Add(task.Save());
        }
        return saved;
    }

    /// <summary>
    /// Replaces every task with the saved ones, leaving out those that ran out meanwhile. Owners
    /// attach themselves later, when they are enabled or load their state.
    /// </summary>
    public void Load(List<SavedTask> saved)
    {
        tasks.Clear();
        if (saved == null)
        {
            return;
        }

        var now = DateTime.Now;
        foreach (var entry in saved)
        {
            var task = FromSave(entry);
            if (task != null && !task.IsDue(now))
            {
                AddTask(task);
            }
        }
    }

    private static GameTask FromSave(SavedTask saved)
    {
        switch (saved.Type)
        {
            case nameof(EnemyRespawnTask):
                return new EnemyRespawnTask(saved);
            case nameof(ResourceRespawnTask):
                return new ResourceRespawnTask(saved);
            case nameof(QuestStateTask):
                return new QuestStateTask(saved);
        }

        Debug.LogError("Unknown saved task type: " + saved.Type);
        return null;
    }

    /// <summary>
    /// A detail without an id keeps its task under the empty id.
    /// </summary>
    private static string Key(string id)
    {
        return id ?? string.Empty;
    }
}
