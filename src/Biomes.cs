using System;
using System.Collections.Generic;

namespace CraftingMenuSorter
{
    /// <summary>The biome of each crafting material by prefab name: the built-in table with Biomes.Overrides over it.</summary>
    internal static class Biomes
    {
        // Where each of the game's crafting materials is first found.
        private static readonly Dictionary<Biome, string> Materials = new Dictionary<Biome, string>
        {
            [Biome.Meadows] = "Wood Stone Flint LeatherScraps DeerHide Resin Feathers RawMeat NeckTail Raspberry Mushroom Honey",
            [Biome.BlackForest] = "FineWood RoundLog Copper CopperOre Tin TinOre Bronze BronzeNails TrollHide GreydwarfEye SurtlingCore BoneFragments " +
                "Blueberries Carrot Thistle Coal",
            [Biome.Swamp] = "Iron IronScrap IronNails ElderBark Chain Guck Bloodbag Ooze Root Entrails Turnip WitheredBone",
            [Biome.Mountains] = "Silver SilverOre WolfPelt WolfFang Obsidian FreezeGland Crystal DragonTear Onion JuteRed",
            [Biome.Plains] = "BlackMetal BlackMetalScrap LinenThread Flax Barley LoxPelt Needle Tar Cloudberry",
            [Biome.Mistlands] = "Carapace Eitr BlackCore Sap RoyalJelly ScaleHide Mandible BlackMarble JuteBlue Softtissue YggdrasilWood Wisp Bilebag",
            [Biome.Ashlands] = "Flametal FlametalNew AskHide CharredBone Blackwood CelestialFeather MorgenSinew MorgenHeart Grausten",
        };

        private static Dictionary<string, Biome> table;

        /// <summary>The biome of the material, Unknown where neither the table nor the overrides name it.</summary>
        public static Biome Of(string prefab)
        {
            if (table == null) table = Build();
            return table.TryGetValue(prefab, out Biome biome) ? biome : Biome.Unknown;
        }

        /// <summary>Drops the table, so the next lookup reads the overrides again.</summary>
        public static void Invalidate()
        {
            table = null;
        }

        private static Dictionary<string, Biome> Build()
        {
            var result = new Dictionary<string, Biome>();
            foreach (KeyValuePair<Biome, string> materials in Materials)
                foreach (string prefab in materials.Value.Split(' ')) result[prefab] = materials.Key;

            // Prefab=Biome, comma separated; an entry that does not parse is skipped.
            foreach (string entry in Plugin.BiomeOverrides.Value.Split(','))
            {
                string[] parts = entry.Split('=');
                if (parts.Length == 2 && parts[0].Trim().Length > 0 && Enum.TryParse(parts[1].Trim(), true, out Biome biome))
                    result[parts[0].Trim()] = biome;
            }
            return result;
        }
    }
}
