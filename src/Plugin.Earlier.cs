/*
 * Acts as the BepInEx plugin entry point. Awake stores the instance and the logger, binds the
 * config, and then applies every Harmony patch in this assembly. OnDestroy removes those patches
 * again. LogDebug prints messages only when the debug setting is on.
 */
using BepInEx;
using HarmonyLib;
using System.Reflection;

namespace MiniMapHeeler
{
    [BepInPlugin(ModGUID, ModName, ModVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGUID = "brimetix.MiniMapHeeler";
        public const string ModName = "MiniMapHeeler";
        public const string ModVersion = VersionInfo.Version;

        internal static BepInEx.Logging.ManualLogSource Log = null!;
        private Harmony? _harmony;

        internal static Plugin Instance { get; private set; } = null!;

        private void Awake()
        {
            Instance = this;
            Log = Logger;
            // The config is bound before patching, so patched code finds the settings already
            // present.
            MiniMapHeeler.Configuration.ModConfig.Initialize(Config);

            _harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly(), ModGUID);
            Log.LogInfo($"{ModName} v{ModVersion} loaded successfully.");
        }

        private void OnDestroy()
        {
            _harmony?.UnpatchSelf();
        }

        internal static void LogDebug(string message)
        {
            // The ?. and == true make a missing entry count as off.
            if (MiniMapHeeler.Configuration.ModConfig.EnableDebugLogs?.Value == true)
            {
                Log.LogInfo($"[DEBUG] {message}");
            }
        }
    }
}
