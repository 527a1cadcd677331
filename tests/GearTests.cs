/*
 * Checks the gear layout of a crafting station: sections by kind in the configured order, rows
 * sorted newest biome first with uncraftable rows last, biome overrides from config, the rules
 * that map an item type and skill to a kind, and cast name patterns. Kind builds bare item data,
 * so the kind rules are tested without starting the plug-in.
 */
using System.Collections.Generic;
using System.Linq;
using CraftingMenuSorter;
using Xunit;
using ItemType = ItemDrop.ItemData.ItemType;
using SkillType = Skills.SkillType;

public class GearTests : HostTest
{
    [Fact]
    public void TheForgeIsLaidOutByKindInTheConfiguredOrderNewestBiomeFirstWithOneLogLinePerRow()
    {
        // The order names match in any case; the unnamed kinds follow in their own order.
        string log = StartLogged("forge.txt", "[Gear]\nOrder = misc, Armor\n[Debug]\nLogRecipeRows = true", out List<string> lines);
        Assert.Equal(new[]
        {
            "[-] Misc (2)", "  Bronze nails", "  Iron nails",
            "[-] Armor (3)", "  Iron helmet", "  Iron scale mail", "  Iron greaves",
            "[-] One Handed (3)", "  Iron sword", "  Copper knife", "  Bronze sword  (can't craft)",
            "[-] Two Handed (1)", "  Bronze atgeir",
            "[-] Shields (1)", "  Bronze buckler",
            "[-] Tools (1)", "  Bronze axe",
            "[-] Casts (1)", "  Sword cast",
        }, lines);
        Assert.Equal(12, log.Split('\n').Count(line => line.Contains(" -> ")));
        // Each ingredient is logged with the biome that ranks it.
        Assert.Contains("Iron sword, prefab SwordIron, OneHandedWeapon, skill Swords, ingredients Iron Swamp Wood Meadows LeatherScraps Meadows -> OneHanded", log);
    }

    [Fact]
    public void AChangedBiomeOverrideResortsTheOpenList()
    {
        Start("forge.txt");
        // Changing the setting re-sorts the open list at once: an Ashlands copper knife now
        // outranks the iron sword.
        Host.Run("set Biomes.Overrides Copper=Ashlands");
        Assert.Equal(new[] { "[-] One Handed (3)", "  Copper knife", "  Iron sword" }, Host.Lines().GetRange(0, 3));
    }

    [Fact]
    public void OverridesSkipAnEntryThatDoesNotParse()
    {
        // A bad biome name, a missing equals sign or an empty name skips only that entry, so
        // Copper keeps its default biome and Broken stays Unknown.
        Start("forge.txt", "[Biomes]\nOverrides = MyOre=swamp, Copper=Nowhere, Broken, =Plains");
        Assert.Equal(Biome.Swamp, Biomes.Of("MyOre"));
        Assert.Equal(Biome.BlackForest, Biomes.Of("Copper"));
        Assert.Equal(Biome.Unknown, Biomes.Of("Broken"));
    }

    [Fact]
    public void KindRulesThatAreEasyToConfuse()
    {
        // The skill can outrank the hand count: one-handed axes are Tools but two-handed ones are
        // TwoHanded, and any item whose attack consumes it is a Bomb.
        Assert.Equal(GearKind.Tools, Kind(ItemType.OneHandedWeapon, SkillType.Axes));
        Assert.Equal(GearKind.TwoHanded, Kind(ItemType.TwoHandedWeapon, SkillType.Axes));
        Assert.Equal(GearKind.Tools, Kind(ItemType.TwoHandedWeapon, SkillType.Pickaxes));
        Assert.Equal(GearKind.DualWielding, Kind(ItemType.TwoHandedWeapon, SkillType.Unarmed));
        Assert.Equal(GearKind.Bows, Kind(ItemType.TwoHandedWeapon, SkillType.Crossbows));
        Assert.Equal(GearKind.Bombs, Kind(ItemType.OneHandedWeapon, SkillType.None, consumed: true));
    }

    [Fact]
    public void CastPatternsMatchAStarAtTheStartOrEndOrTheWholeName()
    {
        // A star only works at either end; elsewhere the whole prefab name must be equal.
        string[] casts = { "Mold*", "*Uncooked", "Exact" };
        Assert.Equal(GearKind.Casts, Kind(ItemType.Material, SkillType.None, prefab: "MoldSword", casts: casts));
        Assert.Equal(GearKind.Casts, Kind(ItemType.Material, SkillType.None, prefab: "SwordGoldUncooked", casts: casts));
        Assert.Equal(GearKind.Casts, Kind(ItemType.Material, SkillType.None, prefab: "Exact", casts: casts));
        Assert.Equal(GearKind.Misc, Kind(ItemType.Material, SkillType.None, prefab: "SwordMold", casts: casts));
        Assert.Equal(GearKind.Misc, Kind(ItemType.Material, SkillType.None, prefab: "UncookedSword", casts: casts));
        Assert.Equal(GearKind.Misc, Kind(ItemType.Material, SkillType.None, prefab: "Exactly", casts: casts));

        Start("forge.txt");
        // Clearing the patterns sends the cast to Misc, making three rows there.
        Host.Run("set Gear.CastPrefabs");
        Assert.Contains("[-] Misc (3)", Host.Lines());
        Assert.DoesNotContain("[-] Casts (1)", Host.Lines());
    }

    private static GearKind Kind(ItemType type, SkillType skill, bool consumed = false, string prefab = "Item", string[] casts = null)
    {
        var shared = new ItemDrop.ItemData.SharedData { m_itemType = type, m_skillType = skill };
        shared.m_attack.m_consumeItem = consumed;
        // A null pattern list becomes an empty one.
        return GearSections.KindOf(prefab, shared, casts ?? new string[0]);
    }
}
