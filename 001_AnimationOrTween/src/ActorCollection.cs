using System.Collections.Generic;
using System;
using Photon.MmoDemo.Client;
using UnityEngine;

/// <summary>
/// Holds items by type and then by ID, plus one actor per item. Removing an item also removes its
/// actor.
/// </summary>
public sealed class ActorCollection : IActorCollection
{
    private readonly Dictionary<byte, Dictionary<int, Item>> Items = new Dictionary<byte, Dictionary<int, Item>>();
    private readonly Dictionary<Item, Actor> Actors = new Dictionary<Item, Actor>();
    private readonly GameObject ActorPrefab;
    
    public ActorCollection(GameObject actorPrefab)
    {
        ActorPrefab = actorPrefab;
    }

    public void Clear()
    {
		Actors.Clear();
        Items.Clear();
    }

    public void AddItem(Item item)
    {
        Dictionary<int, Item> items;
        // Each type's table is created when that type's first item arrives.
        if(!Items.TryGetValue(item.Type, out items))
        {
            items = new Dictionary<int, Item>();
            Items.Add(item.Type, items);
        }
        if(items.ContainsKey(item.Id))
        {
            var oldItem = items[item.Id];
            var modelResponder = GameController.Instance.GetItemModelResponderForItem(oldItem);
            Debug.LogError("Adding an item with an ID " + item.Id + " that already exists in the actor collection. Old item name " + oldItem.Text + ", new item name = " + item.Text + ", replacing the old item with the new item since I don't know what else to do?", modelResponder);
        }
        // A duplicate ID logs an error and then replaces the old item. The actor of the old item
        // stays in Actors.
        items[item.Id] = item;
    }

    public bool RemoveItem(Item item)
    {
        Dictionary<int, Item> items;
        if(Items.TryGetValue(item.Type, out items) && items.Remove(item.Id))
        {
            if(items.Count == 0)
            {
                // A type's table is dropped once empty, so no empty tables are left behind.
                Items.Remove(item.Type);
            }
            RemoveActor(item);
            return true;
        }
        
        Debug.LogError("Trying to remove item " + item.Id + " that the game doesn't have in its itemcache");
        return false;
    }

    public void CreateActor(Item item)
    {
        if(item == null) throw new ArgumentNullException("item");
        var newGameObject = (GameObject)MonoBehaviour.Instantiate(ActorPrefab, Util.ToVector3(item.Position), Util.ToQuaternion(item.Rotation));

        var actor = newGameObject.GetComponent<Actor>();
        if(actor == null) throw new InvalidOperationException("actor component not found on actor prefab spawned");
        actor.Initialize(item);
        // Dictionary.Add throws if this item already has an actor.
        Actors.Add(item, actor);
    }

    private void RemoveActor(Item item)
    {
        if(item == null) throw new ArgumentNullException("item");
        Actor actor;
        if(Actors.TryGetValue(item, out actor))
        {
            Actors.Remove(item);
            //actors might have already died
            if(!actor.HasDied)
            {
                // Actors that have already died are only dropped from the map, not destroyed a
                // second time.
                actor.Destroy();
            }
        }
    }

    public bool TryGetItem(byte itemType, int itemid, out Item item)
    {
        Dictionary<int, Item> itemsOfType;
        if(Items.TryGetValue(itemType, out itemsOfType))
        {
            return itemsOfType.TryGetValue(itemid, out item);
        }
        item = null;
        return false;
    }

    public bool TryGetValue(Item item, out Actor actor)
    {
        return Actors.TryGetValue(item, out actor);
    }

    public IEnumerable<Actor> GetActors()
    {
        return Actors.Values;
    }

    public MyItem GetMyItem()
    {
        return GameController.Instance.CurrentAvatar;
    }
}
