namespace GameFramework
{
    /// <summary>
    /// The progress of an asynchronous load, from 0 to 1.
    /// </summary>
    public interface IProgress
    {
        float Progress { get; }
    }
}
