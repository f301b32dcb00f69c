using System;

/// <summary>
/// A task as the save keeps it. JsonUtility writes no DateTime or TimeSpan, so times are ticks:
/// StartTicks in UTC, DurationTicks a length.
/// </summary>
[Serializable]
public class SavedTask
{
    /// <summary>
    /// The class name of the task.
    /// </summary>
    public string Type;
    public string Id;
    public long StartTicks;
    public long DurationTicks;
    public int QuestIndex;
}
