/*
 * Holds one armor set's texture and mask asset ids for each of four equipment slots.
 * GetAssetsForSlot hands out the id pair for the slot that is asked for.
 */
using System;
using System.Collections.Generic;

using Photon.MmoDemo.Common;

/// <summary>
/// class represents a historical ArmorSet containing defaultTextureAssetsIds for each slot
/// </summary>
[Serializable]
public sealed class ArmorSet : IDefinition
{
    /// <summary>
    /// Every id starts at 0 and the name at an empty string rather than null. AssetLoader returns
    /// null for asset id 0 without a lookup, so a fresh set loads nothing.
    /// </summary>
    public ArmorSet()
    {
        this.Id = 0;
        this.Name = string.Empty;
        this.ChestTextureAssetId = 0;
        this.ArmsTextureAssetId = 0;
        this.LegsTextureAssetId = 0;
        this.FeetTextureAssetId = 0;
        this.ChestMaskAssetId = 0;
        this.ArmsMaskAssetId = 0;
        this.LegsMaskAssetId = 0;
        this.FeetMaskAssetId = 0;
    }

    public int Id { get; set; }
    public string Name { get; set; }
    public int ChestTextureAssetId { get; set; }
    public int ArmsTextureAssetId { get; set; }
    public int LegsTextureAssetId { get; set; }
    public int FeetTextureAssetId { get; set; }
    public int ChestMaskAssetId { get; set; }
    public int ArmsMaskAssetId { get; set; }
    public int LegsMaskAssetId { get; set; }
    public int FeetMaskAssetId { get; set; }

    /// <summary>
    /// Yields exactly two ids, texture first and then mask, for Chest, Arms, Legs or Feet. Any
    /// other slot value yields nothing. The sequence is lazy, so nothing is read until it is
    /// enumerated.
    /// </summary>
    public IEnumerable<int> GetAssetsForSlot(EquipmentSlot slot)
    {
        switch (slot)
        {
            case EquipmentSlot.Chest:
                yield return ChestTextureAssetId;
                yield return ChestMaskAssetId;
                break;
            case EquipmentSlot.Arms:
                yield return ArmsTextureAssetId;
                yield return ArmsMaskAssetId;
                break;
            case EquipmentSlot.Legs:
                yield return LegsTextureAssetId;
                yield return LegsMaskAssetId;
                break;
            case EquipmentSlot.Feet:
                yield return FeetTextureAssetId;
                yield return FeetMaskAssetId;
                break;
        }
    }
}
