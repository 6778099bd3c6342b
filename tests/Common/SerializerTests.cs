/*
 * Round-trips the wire dictionaries of inbox messages, equippables and event reward bundles. The
 * tests check which malformed entries are skipped and which make the reader throw.
 */
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using Xunit;

namespace Tests.Common
{
    public class SerializerTests
    {
        [Fact]
        public void InboxMessageRoundTripsWithItsPayloads()
        {
            var message = new SerializableInboxMessage
            {
                id = "m1",
                type = InboxMessageTypeEnum.SystemMessageWithReward,
                header = "Welcome",
                payload = new List<IPayload> { new ItemPayload(7, 3), new HeroPayload(12) },
            };
            var wire = message.Serialize();
            var payloads = (Dictionary<object, object>[])wire["payload"];
            var text = new Dictionary<object, object> { { "Type", typeof(string).ToString() }, { "Data", "hello" } };
            // The serialized payloads are put back together with a string payload, tagged with the
            // string type's name, and one payload of unknown type, to see how the reader treats
            // each.
            wire["payload"] = new[] { payloads[0], payloads[1], text, new Dictionary<object, object> { { "Type", "Unknown" } } };

            // The null message entry is skipped, leaving one message. The unknown payload type is
            // dropped, leaving three payloads.
            var read = InboxHelper.DeserializeFromPhoton(new[] { wire, null });

            Assert.Single(read);
            Assert.Equal("m1", read[0].id);
            Assert.Equal(InboxMessageTypeEnum.SystemMessageWithReward, read[0].type);
            Assert.Equal(3, read[0].payload.Count);
            var item = Assert.IsType<ItemPayload>(read[0].payload[0]);
            Assert.Equal(7, item.ItemId);
            Assert.Equal(3, item.Count);
            Assert.Equal(12, Assert.IsType<HeroPayload>(read[0].payload[1]).Data);
            // GetFirstStringPayload finds the string payload even though the item and hero
            // payloads come before it.
            Assert.Equal("hello", InboxHelper.GetFirstStringPayload(read[0].payload));
        }

        [Fact]
        public void InboxMessageTypesOneToEightAreValid()
        {
            // Invalid and ServerMessage fall outside the accepted message types, while
            // NormalMessage and Reward fall inside.
            Assert.False(InboxHelper.IsValidMessageType(InboxMessageTypeEnum.Invalid));
            Assert.True(InboxHelper.IsValidMessageType(InboxMessageTypeEnum.NormalMessage));
            Assert.True(InboxHelper.IsValidMessageType(InboxMessageTypeEnum.Reward));
            Assert.False(InboxHelper.IsValidMessageType(InboxMessageTypeEnum.ServerMessage));
        }

        [Fact]
        public void EquippableRoundTripsAsWeaponAndRejectsUnknownTypes()
        {
            var weapon = new Weapon { AttachmentPrefab_MainRight = 5, ProjectileModel = 9, ProjectileSpeed = 2.5f, TintColor = new SerializableColor { R = 0.5f, G = 1, B = 1, A = 1 } };

            // FromDictionary rebuilds the concrete Weapon from the dictionary's type tag. The
            // main-right attachment set above makes HasAttachments true.
            var read = Assert.IsType<Weapon>(Equippable.FromDictionary(weapon.ToDictionary()));

            Assert.Equal(5, read.AttachmentPrefab_MainRight);
            Assert.Equal(9, read.ProjectileModel);
            Assert.Equal(2.5f, read.ProjectileSpeed);
            Assert.Equal(0.5f, read.TintColor.R);
            Assert.True(read.HasAttachments());

            var bad = new Armor().ToDictionary();
            // An unknown EquippableType tag throws InvalidOperationException instead of yielding a
            // default equippable.
            bad["EquippableType"] = "Shield";
            Assert.Throws<System.InvalidOperationException>(() => Equippable.FromDictionary(bad));
        }

        [Fact]
        public void EventRewardBundleRoundTripsItsRewards()
        {
            var tier = new EventTierRewardBundle { EventPointThreshold = 100 };
            tier.RewardItems.Add(new EventRewardItem { ItemId = 4, Quantity = 2 });

            // The bundle is built from a tier, serialized, and rebuilt from that dictionary. The
            // tier's threshold becomes PointThreshold, and each reward's Quantity becomes Count.
            var read = new SerializableEventRewardBundle(new SerializableEventRewardBundle(tier).Serialize());

            Assert.Equal(100, read.PointThreshold);
            Assert.Equal(4, read.Rewards[0].ItemId);
            Assert.Equal(2, read.Rewards[0].Count);
        }
    }
}
