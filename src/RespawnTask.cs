using System;

/// <summary>
/// A task that is due a number of seconds after it started, on the wall clock, so its time keeps
/// running while the game is closed.
/// </summary>
public abstract class RespawnTask : GameTask
{
    public DateTime StartTime;
    public TimeSpan Duration;

    protected RespawnTask(string id, int seconds)
    {
        Id = id;
        StartTime = DateTime.Now;
        Duration = TimeSpan.FromSeconds(seconds);
    }

    protected RespawnTask(SavedTask saved)
    {
        Id = saved.Id;
        StartTime = new DateTime(saved.StartTicks, DateTimeKind.Utc).ToLocalTime();
        Duration = TimeSpan.FromTicks(saved.DurationTicks);
    }

    public override bool IsDue(DateTime now)
    {
        return now >= StartTime + Duration;
    }

    public override SavedTask Save()
    {
        var saved = base.Save();
        saved.StartTicks = StartTime.ToUniversalTime().Ticks;
        saved.DurationTicks = Duration.Ticks;
        return saved;
    }
}
