using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CraftingMenuSorter
{
    /// <summary>
    /// Lays out a food station by the colour the game gives each food's icon: health, stamina, eitr
    /// or balanced, and Other for the rest.
    /// </summary>
    internal static class FoodSections
    {
        private static readonly FoodKind[] DefaultOrder = (FoodKind[])Enum.GetValues(typeof(FoodKind));

        /// <summary>Takes the list when at least one row is food; otherwise gear takes it.</summary>
        public static bool TryPlace(List<InventoryGui.RecipeDataPair> rows, out List<SectionDef> defs, out Placement[] placements)
        {
            List<FoodKind> order = SectionLayout.ParseOrder(Plugin.FoodOrder.Value, DefaultOrder,
                token => token.Equals("Eitr", StringComparison.OrdinalIgnoreCase) ? nameof(FoodKind.Magic) : token);
            string[] ingredients = Plugin.Ingredients.Value.Split(',').Select(entry => entry.Trim()).ToArray();

            defs = order.Select(Def).ToList();
            placements = new Placement[rows.Count];
            bool anyFood = false;
            // Logged only when the list is taken, so a gear list logs its rows once, from gear.
            var log = new List<string>();
            for (int i = 0; i < rows.Count; i++)
            {
                ItemDrop.ItemData.SharedData shared = SectionLayout.SharedOf(rows[i]);
                string name = SectionLayout.RowText(rows[i]);
                FoodKind kind = FoodKind.Other;
                float value = 0f;
                if (shared != null && (shared.m_food > 0f || shared.m_foodStamina > 0f || shared.m_foodEitr > 0f)
                    && !ingredients.Any(entry => entry.Equals(shared.m_name, StringComparison.OrdinalIgnoreCase) || entry.Equals(name, StringComparison.OrdinalIgnoreCase)))
                {
                    kind = KindOf(shared.m_food, shared.m_foodStamina, shared.m_foodEitr, out value);
                    anyFood = true;
                }

                placements[i] = new Placement { Section = order.IndexOf(kind), Value = value, Name = name };
                if (!Plugin.LogRows.Value) continue;
                string values = shared == null ? "" : $", health {shared.m_food}, stamina {shared.m_foodStamina}, eitr {shared.m_foodEitr}";
                log.Add($"{SectionLayout.Describe(rows[i])}{values} -> {kind}");
            }
            if (anyFood) log.ForEach(Plugin.Log.LogInfo);
            return anyFood;
        }

        /// <summary>
        /// The section of the food icon's colour and the value it sorts by there: blue when health and
        /// stamina are each below half the eitr, red when stamina is below half the health, yellow when
        /// health is below half the stamina, else white.
        /// </summary>
        internal static FoodKind KindOf(float health, float stamina, float eitr, out float value)
        {
            if (health < eitr / 2f && stamina < eitr / 2f)
            {
                value = eitr;
                return FoodKind.Magic;
            }

            value = Math.Max(health, stamina);
            if (stamina < health / 2f) return FoodKind.Health;
            if (health < stamina / 2f) return FoodKind.Stamina;
            if (Plugin.BalancedSection.Value) return FoodKind.Balanced;
            return health >= stamina ? FoodKind.Health : FoodKind.Stamina;
        }

        private static SectionDef Def(FoodKind kind)
        {
            // The colours of the game's food icons; the keys differ from the gear sections' so a
            // collapsed Magic here leaves the gear Magic open.
            string key = "Food." + kind;
            switch (kind)
            {
                case FoodKind.Health: return new SectionDef(key, () => Plugin.HealthLabel.Value, new Color(1f, 0.5f, 0.5f), false, true);
                case FoodKind.Stamina: return new SectionDef(key, () => Plugin.StaminaLabel.Value, new Color(1f, 1f, 0.5f), false, true);
                case FoodKind.Magic: return new SectionDef(key, () => Plugin.MagicFoodLabel.Value, new Color(0.6f, 0.6f, 1f), false, true);
                case FoodKind.Balanced: return new SectionDef(key, () => Plugin.BalancedLabel.Value, new Color(1f, 1f, 1f), false, true);
                default: return new SectionDef(key, () => Plugin.OtherLabel.Value, new Color(0.7f, 0.7f, 0.7f), true, false);
            }
        }
    }
}
