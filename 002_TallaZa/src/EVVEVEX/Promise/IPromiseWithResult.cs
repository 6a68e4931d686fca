namespace EVVEVEX.Promise
{
    /// <summary>
    /// A promise whose result can be read without knowing its type (Promise.All collects results
    /// through it).
    /// </summary>
    public interface IPromiseWithResult
    {
        object Result { get; }
    }
}
