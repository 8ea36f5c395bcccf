using System;
using System.IO;
using MiniMapHeeler;
using UnityEngine;
using Xunit;

// Patches, ModConfig.Instance and MinimapManager's captured defaults are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiniMapHeeler.Tests;

/// <summary>
/// Plays the loader and the game around one test: a fresh settings folder, the plugin created as
/// the loader creates it, and on Dispose everything destroyed so that the next test starts clean.
/// </summary>
internal sealed class GameHost : IDisposable
{
    private readonly TextWriter m_console = Console.Out;
    private readonly StringWriter m_log = new();
    private readonly GameObject m_pluginObject = new("BepInEx_Manager");

    public GameHost(string storedSettings = null)
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        if (storedSettings != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            File.WriteAllText(SettingsPath, storedSettings);
        }
        Console.SetOut(m_log);
        m_pluginObject.AddComponent<Plugin>();
    }

    public static string SettingsPath => Path.Combine("BepInEx", "config", Plugin.ModGUID + ".cfg");
    public string Log => m_log.ToString();
    public Hud Hud { get; private set; }
    public Minimap Minimap { get; private set; }
    public RectTransform Root => (RectTransform)Minimap.m_smallRoot.transform;
    public RectTransform SpeedIcon => (RectTransform)Hud.m_rudder.transform.parent;

    /// <summary>
    /// The game's start: the local player, Hud.Awake, Minimap's Awake and Start, then one frame.
    /// </summary>
    public void StartGame(float playerX = 0, float playerZ = 0)
    {
        Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
        Player.m_localPlayer.transform.position = new Vector3(playerX, 0, playerZ);
        Hud = new GameObject("Hud").AddComponent<Hud>();
        Minimap = new GameObject("Minimap").AddComponent<Minimap>();
        Minimap.Start();
        Hud.LateUpdate();
    }

    public void ShowEffects(int count)
    {
        Hud.m_statusEffects.Clear();
        for (var i = 0; i < count; i++)
        {
            Hud.m_statusEffects.Add((RectTransform)new GameObject("StatusEffect", typeof(RectTransform)).transform);
        }
        Hud.LateUpdate();
    }

    public void ShowShipHud(bool showing)
    {
        Hud.m_shipHudRoot.SetActive(showing);
        Hud.LateUpdate();
    }

    public void DestroyPlugin() => UnityEngine.Object.Destroy(m_pluginObject);

    public void Dispose()
    {
        DestroyPlugin();
        UnityEngine.Object.Destroy(Hud?.gameObject);
        UnityEngine.Object.Destroy(Minimap?.gameObject);
        UnityEngine.Object.Destroy(Player.m_localPlayer?.gameObject);
        Console.SetOut(m_console);
    }

    public static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
    }
}
