// The host's part, as BepInEx and the game play it: loads the plug-in, opens the crafting panel of
// the station in the file named on the command line and prints the list, then takes commands.
using System;
using System.Collections.Generic;
using System.Linq;
using CraftingMenuSorter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- STATION_FILE");
    return 1;
}

Host.Start(args[0]);
Host.Lines().ForEach(Console.WriteLine);
string command;
while ((command = Console.ReadLine()) != null)
{
    Host.Run(command);
    Host.Lines().ForEach(Console.WriteLine);
}
return 0;

/// <summary>Loads the plug-in as BepInEx does and plays the game's part; the tests drive it too.</summary>
public static class Host
{
    public static GameObject PluginObject;
    public static InventoryGui Gui;

    public static void Start(string stationFile)
    {
        PluginObject = new GameObject("BepInEx_Manager");
        PluginObject.AddComponent<Plugin>();
        Player.m_localPlayer = new Player();
        Gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
        Gui.m_stationRecipes = StationFile.Load(stationFile);
        Gui.UpdateCraftingPanel(false);
    }

    /// <summary>
    /// Each visible line from top to bottom: a heading as its text, a row indented as its name, the
    /// number in QualityLevel where it is shown and a mark where it can't be crafted now.
    /// </summary>
    public static List<string> Lines()
    {
        var lines = new List<string>();
        foreach (GameObject element in Visible())
        {
            string line = element.transform.Find("name").GetComponent<TMP_Text>().text;
            Transform quality = element.transform.Find("QualityLevel");
            if (quality.gameObject.activeSelf) line += "  " + quality.GetComponent<TMP_Text>().text;
            InventoryGui.RecipeDataPair pair = Gui.m_availableRecipes.FirstOrDefault(p => p.InterfaceElement == element);
            if (pair != null) line = "  " + line + (pair.CanCraft ? "" : "  (can't craft)");
            lines.Add(line);
        }
        return lines;
    }

    /// <summary>click N, set Section.Key value, relog or unload.</summary>
    public static void Run(string command)
    {
        string[] words = command.Trim().Split(' ', 3);
        switch (words[0])
        {
            case "click":
                GameObject heading = Visible().Where(e => Gui.m_availableRecipes.All(p => p.InterfaceElement != e)).ElementAt(int.Parse(words[1]) - 1);
                heading.GetComponent<Button>().onClick.Invoke();
                break;
            case "set":
                string[] key = words[1].Split('.', 2);
                PluginObject.GetComponent<Plugin>().Config[key[0], key[1]].SetSerializedValue(words.Length > 2 ? words[2] : "");
                break;
            case "relog":
                Player.m_localPlayer = new Player { m_customData = new Dictionary<string, string>(Player.m_localPlayer.m_customData) };
                Gui.UpdateCraftingPanel(false);
                break;
            case "unload":
                UnityEngine.Object.Destroy(PluginObject);
                Gui.UpdateCraftingPanel(false);
                break;
            default:
                Console.WriteLine("commands: click N, set Section.Key value, relog, unload");
                break;
        }
    }

    private static IEnumerable<GameObject> Visible()
    {
        return Gui.m_recipeListRoot.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .OrderByDescending(t => ((RectTransform)t).anchoredPosition.y).Select(t => t.gameObject);
    }
}
