using System;

// The game's classes are in the Stubs assembly here; in the game it is the game's own assembly.
[assembly: System.Runtime.CompilerServices.IgnoresAccessChecksTo("Stubs")]

namespace CraftingMenuSorter
{
    /// <summary>
    /// Section is an index into the section list of the layout and Value the number a row sorts by
    /// and shows.
    /// </summary>
    internal struct Placement
    {
        public int Section;
        public float Value;
        public string Name;
    }

    internal enum FoodKind { Health, Stamina, Magic, Balanced, Other }

    /// <summary>
    /// Biomes in the order they are reached: 0 is unknown, 1 Meadows, 2 BlackForest, 3 Swamp, 4 Mountains, 5 Plains, 6 Mistlands,
    /// 7 Ashlands, 8 DeepNorth.
    /// </summary>
    internal enum Biome { Unknown, Meadows, BlackForest, Swamp, Mountains, Plains, Mistlands, Ashlands, DeepNorth }

    /// <summary>
    /// Declaration order is the default gear section order when Gear.Order leaves a section out.
    /// </summary>
    internal enum GearKind
    {
        OneHanded, TwoHanded, DualWielding, Bows, Magic, Shields, Armor, Capes, Trinkets, Tools, Ammunition, Bombs, Casts, Misc
    }
}

namespace CraftingMenuSorter.Patches
{
    [HarmonyLib.HarmonyPatch(typeof(InventoryGui), "UpdateRecipeList")]
    internal static class InventoryGui_UpdateRecipeList_Patch
    {
        /// <summary>
        /// Low priority runs this postfix after other postfixes on the same method, so it sorts the
        /// list they have already changed.
        /// </summary>
        [HarmonyLib.HarmonyPriority(HarmonyLib.Priority.Low)]
        private static void Postfix(InventoryGui __instance)
        {
            try
            {
                SectionLayout.Arrange(__instance);
            }
            catch (Exception exception)
            {
                // The list simply stays as the game made it.
                Plugin.Log.LogError($"Arranging the crafting sections failed: {exception}");
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declared here so the runtime lets this assembly reach the game's non-public members named by
    /// the attribute on the assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName)
        {
        }
    }
}
