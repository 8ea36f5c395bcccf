/*
 * BepInEx entry point. It stores the logger and loads configuration. It applies every Harmony
 * patch in this assembly only when a graphics device exists, so a headless run keeps configuration
 * but gets no patches.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using MiniMapHeeler.Configuration;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;

namespace MiniMapHeeler;

[BepInPlugin(ModGUID, ModName, ModVersion)]
public class Plugin : BaseUnityPlugin
{
    public const string ModGUID = "brimetix.MiniMapHeeler";
    public const string ModName = "MiniMapHeeler";
    public const string ModVersion = "1.2.1";
    private Harmony _harmony;
    internal static ManualLogSource Log { get; private set; }

    private void Awake()
    {
        Log = Logger;
        ModConfig.Initialize(Config);
        if (SystemInfo.graphicsDeviceType == GraphicsDeviceType.Null)
        {
            return;
        }
        _harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly(), ModGUID);
        Log.LogInfo($"{ModName} v{ModVersion} loaded successfully.");
    }

    private void OnDestroy()
    {
        // The null check covers the headless case, where patching never happened.
        _harmony?.UnpatchSelf();
    }

    /// <summary>
    /// Messages are written at info level and only while the debug log option is enabled.
    /// </summary>
    internal static void LogDebug(string message)
    {
        if (ModConfig.Instance.EnableDebugLogs.Value)
        {
            Log.LogInfo($"[DEBUG] {message}");
        }
    }
}
