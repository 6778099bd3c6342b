/// <summary>
/// Contract for an object that collects PlaceableEntity targets and returns them.
/// </summary>
public interface IScriptingSource
{
    void AddTarget(PlaceableEntity target);
    System.Collections.Generic.List<PlaceableEntity> GetTargets();
}
