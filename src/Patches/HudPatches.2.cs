using HarmonyLib;
using MiniMapHeeler.Layout;
using UnityEngine;

namespace MiniMapHeeler.Patches
{
    /// <summary>
    /// Captures HUD defaults and lays out the status icons once the HUD exists.
    /// </summary>
    [HarmonyPatch(typeof(Hud))]
    internal static class HudPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch("Awake")]
        private static void AwakePostfix(Hud __instance)
        {
            MinimapManager.InitializeHud(__instance);
        }
    }
}
