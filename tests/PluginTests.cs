/*
 * Checks the plug-in as a whole: the game's own order when disabled or unloaded, collapsing a
 * section by clicking its heading and keeping that over a relog, placing uncraftable rows, and
 * rebuilding the open panel when a setting changes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PluginTests : HostTest
{
    /// <summary>
    /// The game's unsorted order, with no headings and no numbers.
    /// </summary>
    private static readonly string[] GameOrder =
    {
        "  Queens jam", "  Boar jerky", "  Carrot soup  (can't craft)", "  Mead base: Tasty", "  Black soup", "  Mead base: Minor healing",
        "  Sausages  (can't craft)", "  Yggdrasil porridge", "  Wolf jerky",
    };

    [Fact]
    public void DisabledInTheConfigPatchesNothingAndKeepsTheGameOrder()
    {
        Assert.Equal(GameOrder, Start("cauldron.txt", "[General]\nEnabled = false"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ClickingAHeadingCollapsesItsSectionAndRememberCollapsedKeepsItOverARelog(bool remember)
    {
        var open = Start("cauldron.txt", "[General]\nRememberCollapsed = " + remember);

        // The click collapses Stamina, shown with a plus sign, and leaves its rows out.
        Host.Run("click 2");
        Assert.Equal(new[] { "[-] Health (2)", "  Black soup  50", "  Sausages  55  (can't craft)", "[+] Stamina (2)", "[-] Magic (1)" }, Host.Lines().Take(5));
        // The sections below move up: the visible lines stand one row apart, with no gap.
        float[] heights = Host.Gui.m_recipeListRoot.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => ((RectTransform)t).anchoredPosition.y).OrderByDescending(y => y).ToArray();
        // Visible rows sit one list spacing apart, counting down from zero.
        Assert.Equal(Enumerable.Range(0, heights.Length).Select(i => i * -Host.Gui.m_recipeListSpace), heights);

        Host.Run("click 2");
        Assert.Equal(open, Host.Lines());

        Host.Run("click 2");
        // The section is collapsed again before relogging, so only RememberCollapsed decides
        // whether it comes back closed.
        Host.Run("relog");
        Assert.Equal(remember ? "[+] Stamina (2)" : "[-] Stamina (2)", Host.Lines()[3]);
    }

    [Theory]
    [InlineData(true, "  Black soup  50", "  Sausages  55  (can't craft)")]
    [InlineData(false, "  Sausages  55  (can't craft)", "  Black soup  50")]
    public void GreyedOutLastPutsTheRowsThatCantBeCraftedAtTheBottomOfTheirSection(bool last, string first, string second)
    {
        // With the option off the rows sort by number alone, so Sausages at 55 comes before Black
        // soup at 50.
        Assert.Equal(new[] { "[-] Health (2)", first, second }, Start("cauldron.txt", "[General]\nGreyedOutLast = " + last).Take(3));
    }

    [Fact]
    public void AChangedSettingRebuildsTheOpenPanel()
    {
        Start("cauldron.txt");
        Host.Run("set FoodLabels.Health Red food");
        Assert.Equal("[-] Red food (2)", Host.Lines()[0]);
    }

    [Fact]
    public void UnloadingRemovesThePatch()
    {
        Start("cauldron.txt");
        Host.Run("unload");
        // Unloading brings back the game's own order in the open panel.
        Assert.Equal(GameOrder, Host.Lines());
    }
}
