/*
 * Saves a hero definition table to a temporary XML file and reads it back as text. The test checks
 * that name, rarity, attribute values and the weapon's concrete type survive the round trip, and
 * how unknown names and missing files are handled.
 */
using System.IO;
using Photon.MmoDemo.Common;
using Xunit;
using Attribute = Photon.MmoDemo.Common.Attribute;

namespace Tests.Common
{
    public class DefinitionFileTests
    {
        [Fact]
        public void HeroTableLoadsWithItsDictionariesKeyedByName()
        {
            var hero = new HeroDefinition { Id = 3, Name = "Knight", Rarity = HeroRarity.Rare };
            hero.Attributes[Attribute.AttackPower] = 10;
            hero.Attributes[Attribute.Evade] = 4;
            hero.Equippables[EquipmentSlot.MainHand] = new Weapon { ProjectileModel = 2 };
            // The GUID makes the path unique. The file is deleted right after reading, so the
            // later LoadFromFile call sees a missing path and returns null.
            string path = Path.Combine(Path.GetTempPath(), "heroes-" + System.Guid.NewGuid() + ".xml");
            DefinitionFile<HeroDefinition>.SaveToFile(new[] { hero }, path);
            string text = File.ReadAllText(path);
            File.Delete(path);

            var loaded = DefinitionFile<HeroDefinition>.LoadFromText(text).Definitions[0];

            Assert.Equal("Knight", loaded.Name);
            Assert.Equal(HeroRarity.Rare, loaded.Rarity);
            Assert.Equal(10, loaded.Attributes[Attribute.AttackPower]);
            Assert.Equal(2, Assert.IsType<Weapon>(loaded.Equippables[EquipmentSlot.MainHand]).ProjectileModel);

            // Renaming the AttackPower key to an unknown name drops only that entry, while Evade
            // still loads as 4.
            var withUnknownName = DefinitionFile<HeroDefinition>.LoadFromText(text.Replace(">AttackPower<", ">Bogus<")).Definitions[0];
            Assert.False(withUnknownName.Attributes.ContainsKey(Attribute.AttackPower));
            Assert.Equal(4, withUnknownName.Attributes[Attribute.Evade]);

            Assert.Null(DefinitionFile<HeroDefinition>.LoadFromFile(path));
        }
    }
}
