using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

/// <summary>
/// Contract for a collection of remote Actors.
/// </summary>
public interface IActorCollection
{
    void Clear();

    void AddItem(Item item);

    bool RemoveItem(Item item);

    void CreateActor(Item item);

    /// <summary>
    /// Try pattern, with lookup by type and id together; item is meaningful only when this returns
    /// true.
    /// </summary>
    bool TryGetItem(byte itemType, int itemid, out Item item);

    MyItem GetMyItem();
}
