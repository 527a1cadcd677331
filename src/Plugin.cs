/*
 * Sets up the mod when BepInEx loads it. Awake binds every setting to the config file and hooks
 * setting changes, then patches the game through Harmony unless Enabled is false. The static
 * ConfigEntry fields are the shared state that the patch and SectionLayout read while they build a
 * list. A changed setting other than Enabled or LogRows calls Biomes.Invalidate and then
 * SectionLayout.Refresh, so the open crafting panel is rebuilt at once. OnDestroy takes out the
 * patches by this plugin's GUID and removes the headings the last layout left behind.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace CraftingMenuSorter
{
    /// <summary>
    /// BepInEx registers the plugin under these three constants and only then calls Awake.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// The GUID also names the Harmony instance, so UnpatchAll with it removes only this
        /// plugin's patches.
        /// </summary>
        public const string PluginGUID = "privozo.craftingmenusorter";
        public const string PluginName = "CraftingMenuSorter";
        public const string PluginVersion = "1.1.0";

        /// <summary>
        /// Set first in Awake, before anything is patched, because the crafting-list postfix and
        /// SectionLayout write their errors and warnings through it.
        /// </summary>
        internal static BepInEx.Logging.ManualLogSource Log;

        /// <summary>
        /// The entries are static so the static patch and layout classes can read them without the
        /// plugin instance. SectionLayout reads .Value each time it lays a list out, so a changed
        /// value counts from the next build.
        /// </summary>
        internal static ConfigEntry<bool> Enabled;
        internal static ConfigEntry<bool> GreyedOutLast;
        internal static ConfigEntry<bool> ShowValues;
        internal static ConfigEntry<bool> RememberCollapsed;

        internal static ConfigEntry<string> FoodOrder;
        internal static ConfigEntry<bool> BalancedSection;
        internal static ConfigEntry<string> Ingredients;
        internal static ConfigEntry<string> HealthLabel;
        internal static ConfigEntry<string> StaminaLabel;
        internal static ConfigEntry<string> MagicFoodLabel;
        internal static ConfigEntry<string> BalancedLabel;
        internal static ConfigEntry<string> OtherLabel;

        internal static ConfigEntry<string> GearOrder;
        internal static ConfigEntry<string> ArmorLabel;
        internal static ConfigEntry<string> OneHandedLabel;
        internal static ConfigEntry<string> TwoHandedLabel;
        internal static ConfigEntry<string> DualWieldingLabel;
        internal static ConfigEntry<string> BowsLabel;
        internal static ConfigEntry<string> MagicGearLabel;
        internal static ConfigEntry<string> ShieldsLabel;
        internal static ConfigEntry<string> CapesLabel;
        internal static ConfigEntry<string> TrinketsLabel;
        internal static ConfigEntry<string> ToolsLabel;
        internal static ConfigEntry<string> AmmunitionLabel;
        internal static ConfigEntry<string> BombsLabel;
        internal static ConfigEntry<string> CastsLabel;
        internal static ConfigEntry<string> MiscLabel;
        internal static ConfigEntry<string> CastPrefabs;
        internal static ConfigEntry<string> BiomeOverrides;
        internal static ConfigEntry<bool> LogRows;

        /// <summary>
        /// Created with the plugin object, so the Harmony ID is set before Awake patches anything.
        /// </summary>
        private readonly Harmony harmony = new Harmony(PluginGUID);

        private void Awake()
        {
            Log = Logger;
            // Bind returns the value already in the config file, or writes the default with its
            // description when the key is missing. Enabled is read only here, so a change takes
            // effect at the next start.
            Enabled = Config.Bind("General", "Enabled", true,
                "Master switch, read when the game starts. false: the mod loads nothing and every crafting list stays as the game has it.");
            // Sort reads this on every layout. True makes CanCraft the first sort key. False sorts
            // on a constant, so only value, name and game index decide.
            GreyedOutLast = Config.Bind("General", "GreyedOutLast", true,
                "true: inside each section the recipes you can craft right now come first and the greyed-out ones you lack ingredients for go to the bottom of " +
                "the section, each part in the section's own order. false: one list per section in the section's order, whether you have the ingredients or not.");
            // A number shows only where both this and the section's own ShowValue flag are true.
            // It is written with format 0.# in the invariant culture, so 20 shows as 20 and 12.5
            // as 12.5.
            ShowValues = Config.Bind("General", "ShowValues", true,
                "Food lists only: shows the number a section is sorted by at the right end of each of its rows (health, stamina, eitr). Gear rows never show a number.");
            // Collapsed section keys are stored comma-joined in the player's m_customData under
            // the mod's own key, and loaded once per player object. With this false, saving is
            // skipped and loading starts empty, but an entry saved earlier is left in place.
            RememberCollapsed = Config.Bind("General", "RememberCollapsed", true,
                "Saves which sections are collapsed with the character, so they stay collapsed after a restart. false: every section is open when you log in.");

            // Under SectionLayout.ParseOrder's rules, words are trimmed and matched ignoring case,
            // and repeats and unknown words are dropped. Missing sections follow in default order,
            // so "stamina, Health,stamina,Foo" gives Stamina, Health, Magic, Balanced, Other.
            FoodOrder = Config.Bind("Food", "Order", "Health,Stamina,Magic,Balanced,Other",
                "The food sections from top to bottom, comma separated (Eitr is accepted for Magic). A section left out goes to the end. " +
                "A section with no recipes at the current station is not shown.");
            BalancedSection = Config.Bind("Food", "Balanced", true,
                "true: food with no clear main value (a white food icon in the inventory: neither health nor stamina is less than half the other) has its own Balanced section. " +
                "false: such food is listed under whichever of its values is bigger.");
            Ingredients = Config.Bind("Food", "Ingredients", "$item_fishraw",
                "Items that are only ingredients for other recipes and belong under Other with no number, even though they can be cooked into food: comma separated, " +
                "by the game's $ name or the name shown in the list (raw fish is $item_fishraw). An item with no health, stamina or eitr of its own is treated as an " +
                "ingredient without being listed here.");
            // AddHeading passes the label through the game's Localize and builds the heading from
            // it. An open section of 5 rows reads "[-] Health (5)" and a collapsed one "[+] Health
            // (5)".
            HealthLabel = Config.Bind("FoodLabels", "Health", "Health",
                "Heading of the section for the red-icon foods. A $ token of the game's own, such as $item_food_health, is translated.");
            StaminaLabel = Config.Bind("FoodLabels", "Stamina", "Stamina",
                "Heading of the section for the yellow-icon foods. $item_food_stamina gives the game's word.");
            MagicFoodLabel = Config.Bind("FoodLabels", "Magic", "Magic",
                "Heading of the section for the blue-icon eitr foods. $item_food_eitr gives the game's word (Eitr).");
            BalancedLabel = Config.Bind("FoodLabels", "Balanced", "Balanced",
                "Heading of the section for the white-icon foods, when Food.Balanced is on.");
            OtherLabel = Config.Bind("FoodLabels", "Other", "Other",
                "Heading of the section for everything at a food station that is not food, such as the mead bases at the cauldron and the raw fish at the preparation table.");

            GearOrder = Config.Bind("Gear", "Order",
                "OneHanded,TwoHanded,DualWielding,Bows,Magic,Shields,Armor,Capes,Trinkets,Tools,Ammunition,Bombs,Casts,Misc",
                "The gear sections from top to bottom at the workbench, forge, black forge, galdr table and any other station without food, comma separated. " +
                "A section left out goes to the end. A section with no recipes at the current station is not shown.");
            OneHandedLabel = Config.Bind("GearLabels", "OneHanded", "One Handed",
                "Heading for one-handed weapons: swords, maces, knives, spears, torches. One-handed axes are under Tools.");
            TwoHandedLabel = Config.Bind("GearLabels", "TwoHanded", "Two Handed",
                "Heading for two-handed weapons: battleaxes, sledges, atgeirs, greatswords.");
            DualWieldingLabel = Config.Bind("GearLabels", "DualWielding", "Dual Wielding",
                "Heading for paired weapons and fist weapons: dual axes, dual knives, claws.");
            BowsLabel = Config.Bind("GearLabels", "Bows", "Bows",
                "Heading for bows and crossbows.");
            MagicGearLabel = Config.Bind("GearLabels", "Magic", "Magic",
                "Heading for staffs and wands: anything that uses the elemental or blood magic skill.");
            ShieldsLabel = Config.Bind("GearLabels", "Shields", "Shields",
                "Heading for shields.");
            ArmorLabel = Config.Bind("GearLabels", "Armor", "Armor",
                "Heading for helmets, chest and leg pieces. The pieces of one set stand together, helmet, chest, legs.");
            CapesLabel = Config.Bind("GearLabels", "Capes", "Capes",
                "Heading for capes.");
            TrinketsLabel = Config.Bind("GearLabels", "Trinkets", "Trinkets",
                "Heading for trinkets.");
            ToolsLabel = Config.Bind("GearLabels", "Tools", "Tools",
                "Heading for the hammer, hoe, cultivator, fishing rod and other tools, pickaxes, and one-handed axes.");
            AmmunitionLabel = Config.Bind("GearLabels", "Ammunition", "Ammunition",
                "Heading for arrows, bolts and any other ammunition.");
            BombsLabel = Config.Bind("GearLabels", "Bombs", "Bombs",
                "Heading for thrown items that are used up on the throw: ooze, bile, tar and frost bombs.");
            CastsLabel = Config.Bind("GearLabels", "Casts", "Casts",
                "Heading for the casts (sword cast, round shield cast, helmet cast ...) that gold and other gear is cast in.");
            CastPrefabs = Config.Bind("Gear", "CastPrefabs", "Mold*,*Uncooked",
                "The game's data cannot tell a cast from the gear it becomes, so casts are known by their prefab names: comma-separated patterns, a star at the start or end " +
                "meaning anything there. Mold* catches the moulds (MoldSword, MoldShieldRound), *Uncooked the unfired casts (SwordGoldUncooked, ArmorHeavyChestUncooked). " +
                "Empty: no Casts section.");
            MiscLabel = Config.Bind("GearLabels", "Misc", "Misc",
                "Heading for everything else a gear station makes, in the game's order.");
            BiomeOverrides = Config.Bind("Biomes", "Overrides", "",
                "Gear is ordered by the biome of its ingredients, newest biome first, from a built-in table of the game's materials (by prefab name). Add or change entries here, comma " +
                "separated, as Prefab=Biome, where Biome is one of Meadows, BlackForest, Swamp, Mountains, Plains, Mistlands, Ashlands, DeepNorth. Example: MyModOre=Swamp. With " +
                "Debug.LogRecipeRows on, the log names every material the table does not know.");

            // SectionLayout.Describe builds the start of each such line from the row's shown name,
            // prefab, item type and skill.
            LogRows = Config.Bind("Debug", "LogRecipeRows", false,
                "Writes one line per recipe row to the BepInEx log each time a list is built: item, prefab, type, skill, food values or ingredients with their biomes, and the section " +
                "it went to. For bug reports; off unless you are looking at a wrong row.");

            // Hooked before the Enabled check, so setting changes still run the handler when
            // nothing is patched.
            Config.SettingChanged += OnSettingChanged;

            // Returning here leaves the entries bound, so the config file still lists every
            // setting while the mod is off.
            if (!Enabled.Value)
            {
                Log.LogInfo(PluginName + " " + PluginVersion + " is disabled in the config; nothing is patched.");
                return;
            }

            // PatchAll finds each HarmonyPatch class in this assembly, such as the
            // UpdateRecipeList postfix, and applies it under this plugin's ID.
            harmony.PatchAll(Assembly.GetExecutingAssembly());
            Log.LogInfo(PluginName + " " + PluginVersion + " loaded.");
        }

        private static void OnSettingChanged(object sender, SettingChangedEventArgs e)
        {
            // Changes to Enabled and LogRows start no rebuild, since Enabled is only read in
            // Awake. The test compares by reference with the stored entries.
            if (ReferenceEquals(e.ChangedSetting, Enabled) || ReferenceEquals(e.ChangedSetting, LogRows)) return;

            // Biomes.Invalidate runs before the rebuild. Refresh returns without doing anything
            // unless the inventory is visible, and otherwise calls UpdateCraftingPanel.
            Biomes.Invalidate();
            SectionLayout.Refresh();
        }

        private void OnDestroy()
        {
            // Only patches under this plugin's GUID are removed, leaving other mods' patches on
            // the same methods in place.
            harmony.UnpatchAll(PluginGUID);
            // Without the patch nothing would clear the headings of the last layout.
            SectionLayout.ClearHeadings();
        }
    }
}
