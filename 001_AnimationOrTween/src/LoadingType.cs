/// <summary>
/// Loading mode, where Sync is an alias of Synchronous, so both are zero.
/// </summary>
public enum LoadingType
{
    Synchronous,
    Sync = Synchronous,
    Async
}
