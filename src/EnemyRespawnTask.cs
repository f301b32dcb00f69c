/// <summary>
/// Spawns the enemy of a spawner again once its time is up.
/// </summary>
public class EnemyRespawnTask : RespawnTask
{
    /// <summary>
    /// Null after loading until the spawner is enabled and attaches itself.
    /// </summary>
    public EnemySpawner Spawner;

    public EnemyRespawnTask(EnemySpawner spawner, int seconds)
        : base(spawner.GetComponent<IdentifiedMapDetail>().DetailId, seconds)
    {
        Spawner = spawner;
    }

    public EnemyRespawnTask(SavedTask saved) : base(saved)
    {
    }

    public override void Run()
    {
        if (Spawner != null)
        {
            Spawner.Spawn();
        }
    }
}
