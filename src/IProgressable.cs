/// <summary>
/// Work whose progress the progress panel shows.
/// </summary>
public interface IProgressable
{
    string GetWorkName();
    /// <summary>
    /// From 0 to 1.
    /// </summary>
    float GetProgress();
}
