using System;
using System.Collections.Generic;
using System.IO;
using CraftingMenuSorter;
using Xunit;

// The plug-in, the layout and the game stand-in are static state of the one process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the plug-in and opens a station's panel as the example does; unloads it after each test.</summary>
public abstract class HostTest : IDisposable
{
    private static readonly string ConfigPath = Path.Combine("BepInEx", "config", Plugin.PluginGUID + ".cfg");

    public void Dispose()
    {
        if (Host.PluginObject != null) Host.Run("unload");
    }

    /// <summary>Writes the whole config file (.cfg lines) first, so Awake reads it and nothing of the last test's.</summary>
    protected static List<string> Start(string stationFile, string config = "")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        File.WriteAllText(ConfigPath, config);
        // The biome table outlives a plug-in object, as the game's process outlives none.
        Biomes.Invalidate();
        Host.Start(stationFile);
        return Host.Lines();
    }

    /// <summary>Starts as Start does and returns the console output meanwhile, where the plug-in logs.</summary>
    protected static string StartLogged(string stationFile, string config, out List<string> lines)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            lines = Start(stationFile, config);
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    protected static string Station(params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        return path;
    }
}
