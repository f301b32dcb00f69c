/// <summary>
/// Brings a depleted resource back once its time is up.
/// </summary>
public class ResourceRespawnTask : RespawnTask
{
    /// <summary>
    /// Null after loading until the resource is enabled and attaches itself.
    /// </summary>
    public Resource Resource;

    public ResourceRespawnTask(Resource resource, int seconds)
        : base(resource.GetComponent<IdentifiedMapDetail>().DetailId, seconds)
    {
        Resource = resource;
    }

    public ResourceRespawnTask(SavedTask saved) : base(saved)
    {
    }

    public override void Run()
    {
        if (Resource != null)
        {
            Resource.Respawn();
        }
    }
}
