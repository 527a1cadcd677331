using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CraftingMenuSorter
{
    /// <summary>
    /// One section of the crafting list: its key, its heading, its colour, and how its rows are ordered and shown.
    /// </summary>
    internal sealed class SectionDef
    {
        public readonly string Key;
        public readonly Func<string> Label;
        public readonly Color Color;
        public readonly bool KeepGameOrder;
        public readonly bool ShowValue;

        public SectionDef(string key, Func<string> label, Color color, bool keepGameOrder, bool showValue)
        {
            Key = key;
            Label = label;
            Color = color;
            KeepGameOrder = keepGameOrder;
            ShowValue = showValue;
        }
    }

    /// <summary>Lays the crafting list out in sections under collapsible headings.</summary>
    internal static class SectionLayout
    {
        private const string CustomDataKey = "privozo.craftingmenusorter.collapsed";
        private const string HeadingName = "CraftingMenuSorter_Heading";

        // The recipe row's own children the mod relies on: the name text (heading text), the icon to align the
        // heading under, and the quality text that shows the sort number.
        private const string NameObject = "name";
        private const string IconObject = "icon";
        private const string ValueObject = "QualityLevel";

        private const string OpenMark = "[-] ";
        private const string CollapsedMark = "[+] ";

        private static readonly List<GameObject> headings = new List<GameObject>();
        private static readonly HashSet<string> collapsed = new HashSet<string>();
        private static Player collapsedOwner;
        private static bool warnedAboutPrefab;

        private struct Entry
        {
            public InventoryGui.RecipeDataPair Pair;
            public int GameIndex;
            public float Value;
            public string Name;
        }

        /// <summary>Re-lays the list when crafting is open. Does nothing at a station the mod does not cover.</summary>
        public static void Arrange(InventoryGui gui)
        {
            // Headings from the last layout are destroyed before any early return, so a station
            // the mod does not cover never keeps stale headings.
            ClearHeadings();
            if (gui == null || !gui.InCraftTab()) return;

            List<InventoryGui.RecipeDataPair> rows = gui.m_availableRecipes;
            if (rows == null || rows.Count == 0) return;

            // Food is tried first; a station is laid out as gear only when it is not a food
            // station, and as neither when both decline.
            if (
                !FoodSections.TryPlace(rows, out List<SectionDef> defs, out Placement[] placements)
                && !GearSections.TryPlace(rows, out defs, out placements)
            )
                return;

            Layout(gui, rows, defs, placements);
        }

        private static void Layout(InventoryGui gui, List<InventoryGui.RecipeDataPair> rows, List<SectionDef> sections, Placement[] placements)
        {
            // Collapsed keys are reloaded only when the local player object changes, so switching
            // characters picks up that character's saved state.
            LoadCollapsed();

            float rowSize = gui.m_recipeListSpace;
            float y = 0f;

            var inOrderOfTheList = new List<InventoryGui.RecipeDataPair>(rows.Count);
            for (int s = 0; s < sections.Count; s++)
            {
                SectionDef section = sections[s];

                var entries = new List<Entry>();
                // Each row belongs to the section whose index its placement holds; rows with any
                // other index land in no section and trip the count check below.
                for (int i = 0; i < rows.Count; i++)
                    if (placements[i].Section == s)
                        entries.Add(new Entry { Pair = rows[i], GameIndex = i, Value = placements[i].Value, Name = placements[i].Name ?? string.Empty });

                // A section with no rows gets no heading.
                if (entries.Count == 0) continue;

                Sort(entries, section.KeepGameOrder);

                bool open = !collapsed.Contains(section.Key);
                AddHeading(gui, section, entries.Count, open, y);
                // The heading takes one row's height; collapsed rows are hidden and take none, so
                // the following section moves up.
                y -= rowSize;

                foreach (Entry entry in entries)
                {
                    inOrderOfTheList.Add(entry.Pair);

                    GameObject element = entry.Pair.InterfaceElement;
                    if (element == null) continue;

                    ((RectTransform)element.transform).anchoredPosition = new Vector2(0f, y);
                    // Hidden rows still get a position and stay in the list order, so opening a
                    // section needs no recount, only a new layout.
                    element.SetActive(open);
                    if (open) y -= rowSize;

                    if (section.ShowValue && Plugin.ShowValues.Value)
                        ShowValue(element, section.Color, entry.Value);
                }
            }

            // The game's list is replaced only when every row was placed once; otherwise its
            // order, which the game indexes by, stays untouched.
            if (inOrderOfTheList.Count == rows.Count)
            {
                rows.Clear();
                rows.AddRange(inOrderOfTheList);
            }
            else
            {
                Plugin.Log.LogWarning($"{inOrderOfTheList.Count} of {rows.Count} recipe rows were placed in sections; the game's order is kept.");
            }

            // The list's background is as long as the rows laid out, but never shorter than the game's base size.
            float contentHeight = Mathf.Max(gui.m_recipeListBaseSize, -y);
            gui.m_recipeListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
        }

        /// <summary>Rebuilds the crafting panel when the inventory is open, so changed settings show at once.</summary>
        public static void Refresh()
        {
            InventoryGui gui = InventoryGui.instance;
            if (gui == null || !InventoryGui.IsVisible()) return;
            gui.UpdateCraftingPanel(false);
        }

        /// <summary>The shared data of the row's item, or null when the row has no item.</summary>
        public static ItemDrop.ItemData.SharedData SharedOf(InventoryGui.RecipeDataPair pair)
        {
            if (pair.Recipe == null || pair.Recipe.m_item == null || pair.Recipe.m_item.m_itemData == null) return null;
            return pair.Recipe.m_item.m_itemData.m_shared;
        }

        public static string RowText(InventoryGui.RecipeDataPair pair)
        {
            GameObject element = pair.InterfaceElement;
            if (element == null) return "no row";

            Transform name = element.transform.Find(NameObject);
            TMP_Text text = name != null ? name.GetComponent<TMP_Text>() : null;
            return text != null ? text.text : "no name text";
        }

        /// <summary>The start of a Debug.LogRecipeRows line: the row's shown name, prefab, item type and skill.</summary>
        public static string Describe(InventoryGui.RecipeDataPair pair)
        {
            ItemDrop.ItemData.SharedData shared = SharedOf(pair);
            if (shared == null) return RowText(pair) + ", no item";
            return $"{RowText(pair)}, prefab {pair.Recipe.m_item.name}, {shared.m_itemType}, skill {shared.m_skillType}";
        }

        /// <summary>
        /// Parses an order setting into enum values (case ignored), appended with the defaults that were left out, so a
        /// half-filled setting never loses a section. The alias maps a word of the setting onto the enum's name.
        /// </summary>
        public static List<T> ParseOrder<T>(string setting, T[] defaults, Func<string, string> alias) where T : struct
        {
            // Unknown or repeated words are skipped; e.g. "stamina,foo,Stamina" with defaults
            // Health,Stamina gives Stamina,Health.
            var result = new List<T>(defaults.Length);
            foreach (string part in (setting ?? string.Empty).Split(','))
            {
                string token = part.Trim();
                if (alias != null) token = alias(token);
                if (Enum.TryParse(token, true, out T value) && !result.Contains(value)) result.Add(value);
            }
            foreach (T value in defaults) if (!result.Contains(value)) result.Add(value);
            return result;
        }

        /// <summary>
        /// The rows of one section in its order: craftable first (when GreyedOutLast is on) and, inside that, the sort value descending
        /// then the name. KeepGameOrder takes the game's own order for the rows and keeps only the two groups apart; the sort is a
        /// LINQ OrderBy chain, which is stable, so rows that compare equal keep the game's order.
        /// </summary>
        private static void Sort(List<Entry> entries, bool keepGameOrder)
        {
            // OrderBy on a constant key only starts the chain so every case can use ThenBy; it
            // changes no order.
            IOrderedEnumerable<Entry> ordered = Plugin.GreyedOutLast.Value
                ? entries.OrderByDescending(e => e.Pair.CanCraft)
                : entries.OrderBy(e => 0);

            if (!keepGameOrder)
                ordered = ordered.ThenByDescending(e => e.Value).ThenBy(e => e.Name, StringComparer.CurrentCultureIgnoreCase);

            // The game index comes last, so ties and KeepGameOrder sections fall back to the
            // game's own order.
            List<Entry> sorted = ordered.ThenBy(e => e.GameIndex).ToList();

            entries.Clear();
            entries.AddRange(sorted);
        }

        /// <summary>Shows the sort's number in the row's quality text, in the section's colour.</summary>
        private static void ShowValue(GameObject element, Color color, float value)
        {
            Transform child = element.transform.Find(ValueObject);
            if (child == null) return;

            TMP_Text text = child.GetComponent<TMP_Text>();
            if (text == null) return;

            child.gameObject.SetActive(true);
            // One decimal at most, with a dot in any culture: 23 shows as "23", 23.25 as "23.3".
            text.text = value.ToString("0.#", CultureInfo.InvariantCulture);
            text.color = color;
        }

        private static void AddHeading(InventoryGui gui, SectionDef section, int count, bool open, float y)
        {
            // A heading is a copy of the recipe row prefab, so it matches row height and style; it
            // is tracked in headings so the next layout destroys it.
            GameObject element = UnityEngine.Object.Instantiate(gui.m_recipeElementPrefab, gui.m_recipeListRoot);
            element.name = HeadingName;
            element.SetActive(true);
            ((RectTransform)element.transform).anchoredPosition = new Vector2(0f, y);

            // Only the name text shows on the heading row.
            foreach (Transform child in element.transform)
                child.gameObject.SetActive(child.name == NameObject);

            Transform labelChild = element.transform.Find(NameObject);
            TMP_Text text = labelChild != null ? labelChild.GetComponent<TMP_Text>() : null;
            if (text != null)
            {
                string label = Localization.instance.Localize(section.Label());
                text.text = (open ? OpenMark : CollapsedMark) + label + " (" + count + ")";
                text.color = section.Color;
                text.fontStyle |= FontStyles.Bold;
                text.horizontalAlignment = HorizontalAlignmentOptions.Left;
                AlignWithIcon((RectTransform)element.transform, labelChild as RectTransform);
            }
            else if (!warnedAboutPrefab)
            {
                warnedAboutPrefab = true;
                Plugin.Log.LogWarning("The recipe row prefab has no 'name' text; the section headings are blank.");
            }

            Button button = element.GetComponent<Button>();
            if (button != null)
            {
                // Listeners copied with the prefab are dropped, so clicking a heading only toggles
                // its section and never selects a recipe.
                button.onClick.RemoveAllListeners();
                // The key is copied to a local so the click handler keeps this section's key, not
                // whatever the section variable later holds.
                string key = section.Key;
                button.onClick.AddListener(() => Toggle(gui, key));
            }

            headings.Add(element);
        }

        /// <summary>
        /// Moves the heading's name text left so it starts where the recipe row's icon does.
        /// </summary>
        private static void AlignWithIcon(RectTransform row, RectTransform name)
        {
            if (row == null || name == null) return;

            RectTransform icon = row.Find(IconObject) as RectTransform;
            if (icon == null) return;

            float width = row.rect.width;
            // Left edges inside the row: anchor fraction times row width plus the offset. With
            // width 300, name 0.1+10 = 40 and icon 0+8 = 8, the name moves left by 32.
            float nameLeft = name.anchorMin.x * width + name.offsetMin.x;
            float iconLeft = icon.anchorMin.x * width + icon.offsetMin.x;
            float shift = nameLeft - iconLeft;
            // Only moves left; a name already at or left of the icon stays where it is.
            if (shift <= 0f) return;

            name.offsetMin = new Vector2(name.offsetMin.x - shift, name.offsetMin.y);
        }

        private static void Toggle(InventoryGui gui, string key)
        {
            // Remove fails only when the key was open, so a single call flips the state either
            // way.
            if (!collapsed.Remove(key)) collapsed.Add(key);
            SaveCollapsed();

            if (gui != null) Arrange(gui);
        }

        public static void ClearHeadings()
        {
            foreach (GameObject heading in headings)
            {
                if (heading != null) UnityEngine.Object.Destroy(heading);
            }
            headings.Clear();
        }

        private static void LoadCollapsed()
        {
            Player player = Player.m_localPlayer;
            // A null player leaves the last loaded set in use; the same player is not reloaded, so
            // toggles made this session stand.
            if (player == null || ReferenceEquals(collapsedOwner, player)) return;

            collapsedOwner = player;
            collapsed.Clear();
            // With RememberCollapsed off the set starts empty on each new player and is never
            // saved.
            if (!Plugin.RememberCollapsed.Value || player.m_customData == null) return;

            if (!player.m_customData.TryGetValue(CustomDataKey, out string value) || string.IsNullOrEmpty(value)) return;

            foreach (string token in value.Split(','))
            {
                string key = token.Trim();
                if (key.Length > 0) collapsed.Add(key);
            }
        }

        private static void SaveCollapsed()
        {
            Player player = Player.m_localPlayer;
            if (player == null || !Plugin.RememberCollapsed.Value || player.m_customData == null) return;

            // An empty set removes the key, so a character with nothing collapsed carries no
            // entry.
            if (collapsed.Count == 0)
                player.m_customData.Remove(CustomDataKey);
            else
                player.m_customData[CustomDataKey] = string.Join(",", collapsed.ToArray());
        }
    }
}
