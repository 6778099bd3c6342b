/*
 * Holds at most one summoning crystal, filled directly through Init or by a dropped
 * DragDropCrystal through ReceiveCrystal. Setting the definition also passes it to any
 * CrystalClickForInfo child, so clicks on the slot can show the crystal. The hover scale tween
 * plays forward only when drops are enabled and the slot is empty, and plays in reverse whenever
 * the hover ends.
 */
using System;
using UnityEngine;
using Photon.MmoDemo.Common;

public class DragDropCrystalContainer : UIDragDropContainer {

    public event Action OnCrystalSlotted;

    [SerializeField]
    private UISprite CrystalSprite;

    [SerializeField]
    private TweenScale onHoverScaleTween;

    private InventoryItemDefinition _crystalItemDef;
    public InventoryItemDefinition CrystalItemDef {
        get { return _crystalItemDef; }
        // Every value, null included, goes to the child click handler, so clearing the slot also
        // clears what a click would show.
        private set {
            _crystalItemDef = value;
            var crystalClicker = gameObject.GetComponentInChildren<CrystalClickForInfo>();
            if (crystalClicker != null) {
                crystalClicker.SetCrystalDef(value);
            }

        }
    }

    public int CrystalItemId {
        // An empty slot reports 0.
        get { return (CrystalItemDef != null) ? CrystalItemDef.Id : 0; }
    }

    private bool Initialized { get; set;}

    public bool DragDropEnabled { get; set; }

    public bool Occupied {
        get { 
            return CrystalItemDef != null;
        }
    }

    void Awake()
    {
        OnCrystalHover(false);
        // If Init has already run, for example while the object was inactive and Awake had not yet
        // happened, its sprite state is kept.
        if (!Initialized){
            NGUITools.SetActive(CrystalSprite.gameObject, false);
        }
    }

    public void OnCrystalHover (bool isOver)
    {
        if (onHoverScaleTween == null)
        {
            return;
        }
        
        if (isOver)
        {
            if (DragDropEnabled && !Occupied){
                onHoverScaleTween.PlayForward();
            }
        }
        else
        {
            onHoverScaleTween.PlayReverse();
        }
    }

    public void Init(int itemId)
    {
        Initialized = true;

        var def = InventoryItemDefinitionController.Instance.FindById(itemId);

        this.CrystalItemDef = def;

        // An id that the lookup cannot find leaves the slot empty and the sprite hidden.
        if (def == null){
            NGUITools.SetActive(CrystalSprite.gameObject, false);
            return;
        }

        if (def.Type != InventoryItemType.SummmoningCrystal){
            Debug.LogError("DragDropCrystalContainer initialized with something that isn't a summoning crystal! - " + def.Name + " (id: " + itemId + ")", this);
            // Any other item type is logged and then cleared, so the slot stays empty.
            this.CrystalItemDef = null;
            NGUITools.SetActive(CrystalSprite.gameObject, false);
            return;
        }

        NGUITools.SetActive(CrystalSprite.gameObject, true);
        CrystalSprite.spriteName = Util.GetSpriteNameForItemDef(def);
    }

    public bool ReceiveCrystal(int itemId)
    {
        // A slot accepts a drop only while drops are enabled and it holds no crystal.
        if (!DragDropEnabled || Occupied){
            return false;
        }

        Init(itemId);

        if (this.OnCrystalSlotted != null) {
            this.OnCrystalSlotted();
        }

        // Ends the hover scale, since the slot is now taken.
        OnCrystalHover(false);
        return true;
    }
}
