/*
 * Harmony hooks on the minimap. Zoom assignments are routed through MinimapManager before the
 * game's setter, and can skip it. After Start, defaults are captured and the layout applied. After
 * a switch to small mode, the layout is reapplied. After CenterMap, the viewport UV is recomputed
 * for the custom size.
 */
using HarmonyLib;
using MiniMapHeeler.Layout;
using UnityEngine;

namespace MiniMapHeeler.Patches;

[HarmonyPatch(typeof(Minimap))]
internal static class MinimapPatches
{
    /// <summary>
    /// Returning false skips the original setter, since MinimapManager has already written the
    /// zoom.
    /// </summary>
    [HarmonyPrefix]
    [HarmonyPatch(nameof(Minimap.SmallZoom), MethodType.Setter)]
    private static bool SetSmallZoomPrefix(Minimap __instance, float value)
    {
        return MinimapManager.HandleSmallZoomSet(__instance, value);
    }

    [HarmonyPostfix]
    [HarmonyPatch(nameof(Minimap.Start))]
    private static void StartPostfix(Minimap __instance)
    {
        MinimapManager.InitializeMinimap(__instance);
    }

    [HarmonyPostfix]
    [HarmonyPatch(nameof(Minimap.SetMapMode))]
    private static void SetMapModePostfix(Minimap.MapMode mode)
    {
        if (mode == Minimap.MapMode.Small)
        {
            MinimapManager.ApplyLayout();
        }
    }

    [HarmonyPostfix]
    [HarmonyPatch(nameof(Minimap.CenterMap), typeof(Vector3))]
    private static void CenterMapPostfix(Minimap __instance, Vector3 centerPoint)
    {
        MinimapManager.HandleCenterMap(__instance, centerPoint);
    }
}
