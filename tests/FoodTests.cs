/*
 * Checks the food layout of a cooking station: headed sections in the configured order with their
 * counts, a number and a can't-craft mark beside each food, and the rules that choose a food's
 * section. Each test starts the plug-in through the base class with a station file and config
 * text, then reads the listed lines, the row widgets or the captured log.
 */
using System.Collections.Generic;
using System.Linq;
using CraftingMenuSorter;
using TMPro;
using UnityEngine;
using Xunit;

public class FoodTests : HostTest
{
    [Fact]
    public void TheCauldronIsLaidOutInTheConfiguredOrderWithItsNumbersAndOneLogLinePerRow()
    {
        // The order names eitr in lower case and the first section is Magic; sections left out of
        // the order follow the named ones.
        string log = StartLogged("cauldron.txt", "[Food]\nOrder = eitr, Other, Stamina\n[Debug]\nLogRecipeRows = true", out List<string> lines);
        Assert.Equal(new[]
        {
            "[-] Magic (1)", "  Yggdrasil porridge  80",
            "[-] Other (2)", "  Mead base: Tasty", "  Mead base: Minor healing",
            "[-] Stamina (2)", "  Queens jam  40", "  Carrot soup  45  (can't craft)",
            "[-] Health (2)", "  Black soup  50", "  Sausages  55  (can't craft)",
            "[-] Balanced (2)", "  Wolf jerky  33", "  Boar jerky  23",
        }, lines);

        // The number's text colour depends on the section: light blue for the magic row, light red
        // for the health row.
        Assert.Equal(new Color(0.6f, 0.6f, 1f), NumberColor("Yggdrasil porridge"));
        Assert.Equal(new Color(1f, 0.5f, 0.5f), NumberColor("Black soup"));
        // Headings add no log line, so the count equals the nine recipe rows.
        Assert.Equal(9, log.Split('\n').Count(line => line.Contains(" -> ")));
        Assert.Contains("Yggdrasil porridge, prefab YggdrasilPorridge, Consumable, skill None, health 27, stamina 13, eitr 80 -> Magic", log);
    }

    [Fact]
    public void FoodGoesWhereItsIconColourSaysAtTheBoundaries()
    {
        Start("cauldron.txt");
        // Health 10 with stamina 4.9 stays Health, but stamina 5, half the larger stat, already
        // makes it Balanced; swapping the stats gives the same split.
        Assert.Equal(FoodKind.Health, FoodSections.KindOf(10f, 4.9f, 0f, out _));
        Assert.Equal(FoodKind.Balanced, FoodSections.KindOf(10f, 5f, 0f, out _));
        Assert.Equal(FoodKind.Stamina, FoodSections.KindOf(4.9f, 10f, 0f, out _));
        Assert.Equal(FoodKind.Balanced, FoodSections.KindOf(5f, 10f, 0f, out float balanced));
        Assert.Equal(10f, balanced);
        // Eitr 10 beside 4.9 and 4.9 is Magic, but health 5 and stamina 4 beside the same eitr
        // count as Balanced.
        Assert.Equal(FoodKind.Magic, FoodSections.KindOf(4.9f, 4.9f, 10f, out float eitr));
        Assert.Equal(10f, eitr);
        Assert.Equal(FoodKind.Balanced, FoodSections.KindOf(5f, 4f, 10f, out _));

        // With the Balanced section off, a close pair goes to its larger stat, and the out value
        // is that stat, 10.
        Host.Run("set Food.Balanced false");
        Assert.Equal(FoodKind.Stamina, FoodSections.KindOf(6f, 10f, 0f, out float stamina));
        Assert.Equal(10f, stamina);
        Assert.Equal(FoodKind.Health, FoodSections.KindOf(10f, 6f, 0f, out _));
    }

    [Fact]
    public void IngredientsAreMatchedByTheirDollarNameOrShownNameAndListedUnderOther()
    {
        string station = Station(
            "FishRaw $item_fishraw Consumable None 10 5 0 - yes - no",
            "NeckTailGrilled $item_necktail Consumable None 25 8 0 - yes - no",
            "CookedMeat $item_meat Consumable None 30 10 0 - yes - no",
            "$item_necktail = Grilled neck tail");
        // Matching ignores case and outer spaces and works on the token or the translated name;
        // the unmatched meat stays a Health row showing its token.
        Assert.Equal(new[] { "[-] Health (1)", "  $item_meat  30", "[-] Other (2)", "  $item_fishraw", "  Grilled neck tail" },
            Start(station, "[Food]\nIngredients = $ITEM_FISHRAW , grilled NECK tail"));
    }

    [Fact]
    public void AListWithNoFoodOfItsOwnIsLeftToGear()
    {
        string station = Station("FishRaw $item_fishraw Consumable None 10 5 0 - yes - no", "MeadBaseTasty $item_base Material None 0 0 0 - yes - no");
        // Neither row becomes a food section here, so the list gets the gear layout and both rows
        // land under Misc without numbers.
        Assert.Equal(new[] { "[-] Misc (2)", "  $item_fishraw", "  $item_base" }, Start(station));
    }

    private static Color NumberColor(string name)
    {
        // First throws if no row carries that name.
        Transform row = Host.Gui.m_availableRecipes.Select(pair => pair.InterfaceElement.transform)
            .First(element => element.Find("name").GetComponent<TMP_Text>().text == name);
        return row.Find("QualityLevel").GetComponent<TMP_Text>().color;
    }
}
