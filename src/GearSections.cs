/*
 * Sorts the rows of a crafting list into gear sections and gives each row a value to sort by.
 * TryPlace reads the configured section order and cast patterns and builds one SectionDef per kind
 * in that order. For each row it then picks a kind with KindOf and takes the highest Biome among
 * the ingredients as the value. For a piece of an armor set, it replaces the name with the set
 * name plus a slot index. KindOf tries its rules in a fixed order and stops at the first that
 * fits, using Matches for the cast patterns. TryPlace returns true for every list it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ItemType = ItemDrop.ItemData.ItemType;
using SkillType = Skills.SkillType;

namespace CraftingMenuSorter
{
    /// <summary>
    /// Lays out every list that food declines by the kind of gear, newest biome of the ingredients
    /// first.
    /// </summary>
    internal static class GearSections
    {
        private static readonly GearKind[] DefaultOrder = (GearKind[])Enum.GetValues(typeof(GearKind));
        private static readonly Color HeadingColor = new Color(1f, 1f, 1f);

        public static bool TryPlace(List<InventoryGui.RecipeDataPair> rows, out List<SectionDef> defs, out Placement[] placements)
        {
            List<GearKind> order = SectionLayout.ParseOrder(Plugin.GearOrder.Value, DefaultOrder, null);
            // Empty entries, as from an empty setting or a trailing comma, are dropped. A lone *
            // is kept, and in Matches it fits every prefab, which sends every row with item data
            // to Casts.
            string[] casts = Plugin.CastPrefabs.Value.Split(',').Select(pattern => pattern.Trim()).Where(pattern => pattern.Length > 0).ToArray();

            // The keys start with Gear., so they stay apart from the food sections' keys. Label
            // hands over a getter, so the heading text is read from the setting each time it is
            // asked for, not once here.
            defs = order.Select(kind => new SectionDef("Gear." + kind, Label(kind), HeadingColor, kind == GearKind.Misc, false)).ToList();
            placements = new Placement[rows.Count];
            for (int i = 0; i < rows.Count; i++)
            {
                Recipe recipe = rows[i].Recipe;
                ItemDrop.ItemData.SharedData shared = SectionLayout.SharedOf(rows[i]);
                // A row without item data goes to Misc without calling KindOf, which reads the
                // shared fields directly.
                GearKind kind = shared == null ? GearKind.Misc : KindOf(recipe.m_item.name, shared, casts);
                // A null recipe gives no ingredients, and a requirement with no item is skipped.
                ItemDrop[] ingredients = recipe == null ? new ItemDrop[0]
                    : recipe.m_resources.Select(requirement => requirement.m_resItem).Where(item => item != null).ToArray();
                Biome[] biomes = ingredients.Select(item => Biomes.Of(item.name)).ToArray();
                // This is the highest Biome value among the ingredients, or Unknown when there are
                // none. A prefab that neither the table nor the overrides name also counts as
                // Unknown.
                Biome biome = biomes.DefaultIfEmpty(Biome.Unknown).Max();
                string name = SectionLayout.RowText(rows[i]);

                // A set's pieces share its name and sort by slot, so they stand together, helmet,
                // chest, legs.
                if (kind == GearKind.Armor && !string.IsNullOrEmpty(shared.m_setName))
                    name = shared.m_setName + " " + Array.IndexOf(new[] { ItemType.Helmet, ItemType.Chest, ItemType.Legs }, shared.m_itemType);

                // Section is the kind's place in the configured order. A set piece is named by set
                // and slot, so a chest becomes, for example, "Bronze 1". KindOf gives Armor only
                // to helmet, chest and legs, so that index is always 0, 1 or 2.
                placements[i] = new Placement { Section = order.IndexOf(kind), Value = (float)biome, Name = name };
                if (Plugin.LogRows.Value)
                    Plugin.Log.LogInfo($"{SectionLayout.Describe(rows[i])}, ingredients {string.Join(" ", ingredients.Select((item, k) => item.name + " " + biomes[k]))} -> {kind}");
            }
            return true;
        }

        /// <summary>The first rule that fits, in the order of the rules below.</summary>
        internal static GearKind KindOf(string prefab, ItemDrop.ItemData.SharedData shared, string[] casts)
        {
            ItemType type = shared.m_itemType;
            SkillType skill = shared.m_skillType;
            // Cast patterns are checked first, so a matching prefab lands in Casts whatever its
            // type or skill.
            if (casts.Any(pattern => Matches(prefab, pattern))) return GearKind.Casts;
            // An attack that uses up the item wins over the ammo, skill and weapon-type checks
            // below.
            if (shared.m_attack.m_consumeItem) return GearKind.Bombs;
            if (type == ItemType.Ammo || type == ItemType.AmmoNonEquipable) return GearKind.Ammunition;
            if (skill == SkillType.ElementalMagic || skill == SkillType.BloodMagic) return GearKind.Magic;
            if (type == ItemType.Bow || skill == SkillType.Bows || skill == SkillType.Crossbows) return GearKind.Bows;
            // A one-handed weapon with the Axes skill counts as a tool. A two-handed axe skips
            // this rule and reaches TwoHanded.
            if (type == ItemType.Tool || skill == SkillType.Pickaxes || skill == SkillType.Fishing
                || (type == ItemType.OneHandedWeapon && skill == SkillType.Axes))
                return GearKind.Tools;
            // Unarmed is checked before the type rules below, so even a one-handed item with that
            // skill lands in DualWielding.
            if (type == ItemType.TwoHandedWeaponLeft || skill == SkillType.Unarmed) return GearKind.DualWielding;
            if (type == ItemType.TwoHandedWeapon || type == ItemType.Attach_Atgeir) return GearKind.TwoHanded;
            // Torches sort with one-handed weapons.
            if (type == ItemType.OneHandedWeapon || type == ItemType.Torch) return GearKind.OneHanded;
            if (type == ItemType.Shield) return GearKind.Shields;
            if (type == ItemType.Helmet || type == ItemType.Chest || type == ItemType.Legs) return GearKind.Armor;
            if (type == ItemType.Shoulder) return GearKind.Capes;
            if (type == ItemType.Trinket) return GearKind.Trinkets;
            return GearKind.Misc;
        }

        /// <summary>A star at the start or the end stands for anything there; with no star the pattern is the whole name.</summary>
        private static bool Matches(string prefab, string pattern)
        {
            // Trim strips every leading and trailing star, so **Bolt* acts as *Bolt*, while a star
            // in the middle stays literal. For example, *_Cast fits Fire_Cast but not Cast_Fire.
            string core = pattern.Trim('*');
            bool anyStart = pattern.StartsWith("*"), anyEnd = pattern.EndsWith("*");
            if (anyStart && anyEnd) return prefab.Contains(core);
            if (anyStart) return prefab.EndsWith(core, StringComparison.Ordinal);
            if (anyEnd) return prefab.StartsWith(core, StringComparison.Ordinal);
            return prefab == core;
        }

        private static Func<string> Label(GearKind kind)
        {
            switch (kind)
            {
                case GearKind.OneHanded: return () => Plugin.OneHandedLabel.Value;
                case GearKind.TwoHanded: return () => Plugin.TwoHandedLabel.Value;
                case GearKind.DualWielding: return () => Plugin.DualWieldingLabel.Value;
                case GearKind.Bows: return () => Plugin.BowsLabel.Value;
                case GearKind.Magic: return () => Plugin.MagicGearLabel.Value;
                case GearKind.Shields: return () => Plugin.ShieldsLabel.Value;
                case GearKind.Armor: return () => Plugin.ArmorLabel.Value;
                case GearKind.Capes: return () => Plugin.CapesLabel.Value;
                case GearKind.Trinkets: return () => Plugin.TrinketsLabel.Value;
                case GearKind.Tools: return () => Plugin.ToolsLabel.Value;
                case GearKind.Ammunition: return () => Plugin.AmmunitionLabel.Value;
                case GearKind.Bombs: return () => Plugin.BombsLabel.Value;
                case GearKind.Casts: return () => Plugin.CastsLabel.Value;
                default: return () => Plugin.MiscLabel.Value;
            }
        }
    }
}
