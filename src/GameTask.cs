using System;

/// <summary>
/// Work that TaskManager keeps under the map detail id of its owner, runs once it is due and
/// writes into the save.
/// </summary>
public abstract class GameTask
{
    public string Id;

    /// <summary>
    /// Checked by TaskManager every frame, with the wall-clock time.
    /// </summary>
    public abstract bool IsDue(DateTime now);

    /// <summary>
    /// Called once the task is due, after TaskManager has dropped it.
    /// </summary>
    public virtual void Run()
    {
    }

    public virtual SavedTask Save()
    {
        return new SavedTask { Type = GetType().Name, Id = Id };
    }
}
