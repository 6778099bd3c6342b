using Photon.MmoDemo.Common;

using UnityEngine;

/// <summary>
/// The attachment half of EquipmentCustomization: where each slot's attachment goes on the
/// character.
/// </summary>
public partial class EquipmentCustomization
{
    // Staging offsets for attachments merged into the composite texture. Each maps to a free
    // quarter-size cell of the right half (see SetupAttachmentPrefab): hair uses (0.5, 0.25) and
    // the head (0.75, 0.75), so a helmet takes (0.5, 0.75), shoulders (0.5, 0.5) and wrists
    // (0.75, 0.5).
    private static readonly Vector3 headTextureOffset = new Vector3(0.25f, 0.75f, -0.1f);
    private static readonly Vector3 shoulderTextureOffset = new Vector3(0.25f, 0.25f, -0.1f);
    private static readonly Vector3 wristTextureOffset = new Vector3(0.75f, 0.25f, -0.1f);

    /// <summary>
    /// Picks the node for the main (right) attachment and for the left or mirrored one, with the
    /// scale and texture offset of the slot. Hair goes on the head, Chest on the shoulders and
    /// Arms on the wrists. A MainHand weapon is held in the hands, or sheathed on the back (a
    /// shield stays on its node) as WeaponPlacement decides; disableSheathing always keeps it in
    /// the hands. Offset and rotation keep the values passed in, as do the nodes of any other slot.
    /// </summary>
    private void SetAttachmentTransforms(EquipmentSlot slot, ref Transform attachPoint, ref Transform altAttachPoint,
        ref Vector3 localScale, ref Vector3 localOffset, ref Vector3 localRotation, ref Vector3 textureOffset,
        bool disableSheathing)
    {
        switch (slot)
        {
            case EquipmentSlot.Hair:
                attachPoint = this.head;
                localScale = this.headEquipmentAttachmentScale;
                textureOffset = headTextureOffset;
                break;
            case EquipmentSlot.Chest:
                attachPoint = this.rightShoulder;
                altAttachPoint = this.leftShoulder;
                localScale = this.shoulderEquipmentAttachmentScale;
                textureOffset = shoulderTextureOffset;
                break;
            case EquipmentSlot.Arms:
                attachPoint = this.rightWrist;
                altAttachPoint = this.leftWrist;
                localScale = this.wristEquipmentAttachmentScale;
                textureOffset = wristTextureOffset;
                break;
            case EquipmentSlot.MainHand:
                localScale = this.mainHandEquipmentAttachmentScale;
                bool usesShield = this.UsesShield();
                if (disableSheathing || this.IsWeaponInHands())
                {
                    attachPoint = this.mainHand;
                    altAttachPoint = usesShield ? this.shieldNode : this.offHand;
                }
                else
                {
                    attachPoint = this.backNode;
                    altAttachPoint = usesShield ? this.shieldNode : this.backNode;
                }
                break;
            default:
                Debug.LogWarning("No attachment node for slot " + slot + " on " + this.name, this);
                break;
        }
    }

    /// <summary>
    /// ForceHands and ForceSheathed decide alone; otherwise weapons are drawn in a dungeon and
    /// sheathed everywhere else.
    /// </summary>
    private bool IsWeaponInHands()
    {
        switch (this.WeaponPlacement)
        {
            case WeaponPlacement.ForceHands:
                return true;
            case WeaponPlacement.ForceSheathed:
                return false;
            default:
                return GameController.IsInDungeon;
        }
    }

    /// <summary>
    /// One-handed melee sets carry their left attachment as a shield.
    /// </summary>
    private bool UsesShield()
    {
        return this.WeaponAnimType == Weapon.AnimType.Sword
            || this.WeaponAnimType == Weapon.AnimType.Melee
            || this.WeaponAnimType == Weapon.AnimType.Attack_Melee_1H;
    }
}
