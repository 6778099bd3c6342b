/*
 * Shows one PartyPanelItem per party member and keeps a map from each member to its item, so
 * health updates reach the right row. It subscribes to the party controller only after the avatar
 * is set, and unsubscribes on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;
using UnityEngine;

[AddComponentMenu("Panels/Party Panel")]
public class PartyPanel : NGPanel
{
    [SerializeField]
    private List<PartyPanelItem> partyPanelItems;

    private Dictionary<PartyMember, PartyPanelItem> partyItemsLookup = new Dictionary<PartyMember, PartyPanelItem>();
    
    void Awake()
    {
        partyPanelItems.ForEach(x => x.Visible = false);
    }


    void Start()
    {
        GameController.Instance.AddAvatarSetEventWatcher(OnAvatarSet);
    }


    protected override void OnVisibilityChanged()
    {
        base.OnVisibilityChanged();
        if (Visible)
        {
            partyPanelItems.ForEach(x => x.Visible = false);
            // On showing, every item is hidden and only the items in the current member map are
            // shown again.
            partyItemsLookup.Values.ToList().ForEach(x => x.Visible = true);
        }
    }


    private void OnAvatarSet(Photon.MmoDemo.Client.MyItem avatar)
    {
        GameController.Instance.PartyController.AddPartyMemberObserver(SetPartyMembers);
        GameController.Instance.PartyController.PartyMemberHealthChangedAction += PartyMemberHealthChanged;
       
    }
    
    protected override void OnDestroyNGPanel()
    {
        base.OnDestroyNGPanel();

        GameController.Instance.RemoveAvatarSetEventWatcher(OnAvatarSet);
        GameController.Instance.PartyController.RemovePartyMemberObserver(SetPartyMembers);
        GameController.Instance.PartyController.PartyMemberHealthChangedAction -= PartyMemberHealthChanged;
    }

    public void SetPartyMembers(List<PartyMember> partyMembers)
    {
        // Each call rebuilds the map from scratch: list position i goes to item i. Members past
        // the item count are logged and get no row; for example, 6 members with 4 items leave the
        // last 2 unshown.
        partyItemsLookup.Clear();
        partyPanelItems.ForEach(x => x.Visible = false);

        foreach (var partyMember in partyMembers)
        {
            // The index comes from IndexOf, which gives the first matching position in the list.
            int index = partyMembers.IndexOf(partyMember);

            if (!Util.IsValidIndex(partyPanelItems, index))
            {
                Debug.LogWarning("cannot set party member data for index " + index + ", as there are only " + partyPanelItems.Count + " party panel items", this);
                continue;
            }

            PartyPanelItem item = partyPanelItems[index];
            item.Visible = true;
            item.SetPartyMember(partyMember);
            partyItemsLookup.Add(partyMember, item);
        }
    }

    public void PartyMemberHealthChanged(PartyMember partyMember)
    {
        // Updates for members without a row are logged and dropped.
        if (!partyItemsLookup.ContainsKey(partyMember))
        {
            Debug.LogWarning("Party member " + partyMember.Name + " not found in partyListItems");
            return;
        }

        partyItemsLookup[partyMember].SetHealth(partyMember.Health, partyMember.MaxHealth);
    }
}
