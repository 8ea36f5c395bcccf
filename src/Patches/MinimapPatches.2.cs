using HarmonyLib;
using MiniMapHeeler.Layout;
using UnityEngine;

namespace MiniMapHeeler.Patches
{
    [HarmonyPatch(typeof(Minimap))]
    internal static class MinimapPatches
    {
        /// <summary>
        /// Limits for the small map zoom, which is the fraction of the map texture shown; smaller
        /// values give a closer view.
        /// </summary>
        public const float HardcodedDefaultZoom = 0.015f;
        public const float HardcodedMinZoom = 0.002f;
        public const float HardcodedMaxZoom = 1.0f;

        [HarmonyPrefix]
        [HarmonyPatch("SmallZoom", MethodType.Setter)]
        private static bool SetSmallZoomPrefix(Minimap __instance, ref float value)
        {
            if (!MiniMapHeeler.Configuration.ModConfig.EnableMod.Value)
                return true;

            // Detect the native incremental zoom steps
            float oldVal = __instance.SmallZoom;
            // The game's own steps set half or one and a half times the current value; only those
            // two exact ratios count as a step.
            bool isStepIn = Mathf.Approximately(value, oldVal * 0.5f);
            bool isStepOut = Mathf.Approximately(value, oldVal * 1.5f);

            if (isStepIn)
            {
                // Zoom in: divide the existing value by 1.5f (smaller sampled area -> magnified view)
                float targetZoom = Mathf.Clamp(oldVal / 1.5f, HardcodedMinZoom, HardcodedMaxZoom);
                __instance.m_smallZoom = targetZoom;
                Plugin.LogDebug($"Zoom in: {oldVal:F4} -> {targetZoom:F4}");
                return false; // Suppress native set
            }

            if (isStepOut)
            {
                // Zoom out: multiply the existing value by 1.5f
                float targetZoom = Mathf.Clamp(oldVal * 1.5f, HardcodedMinZoom, HardcodedMaxZoom);
                __instance.m_smallZoom = targetZoom;
                Plugin.LogDebug($"Zoom out: {oldVal:F4} -> {targetZoom:F4}");
                return false; // Suppress native set
            }

            // Default handling: enforce limits on direct assignments
            __instance.m_smallZoom = Mathf.Clamp(value, HardcodedMinZoom, HardcodedMaxZoom);
            return false; // Suppress native set
        }

        [HarmonyPostfix]
        [HarmonyPatch("Start")]
        private static void StartPostfix(Minimap __instance)
        {
            MinimapManager.InitializeMinimap(__instance);
        }

        [HarmonyPostfix]
        [HarmonyPatch("SetMapMode")]
        private static void SetMapModePostfix(Minimap.MapMode mode)
        {
            // Other modes leave the small map hidden, so the layout is only reapplied when
            // returning to the small map.
            if (mode == Minimap.MapMode.Small)
            {
                MinimapManager.ApplyLayout();
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch("CenterMap", new[] { typeof(Vector3) })]
        private static void CenterMapPostfix(Minimap __instance, Vector3 centerPoint)
        {
            // Runs after the game sets its own uvRect, so the wider sampled area replaces it every
            // time the map is centred.
            if (!MiniMapHeeler.Configuration.ModConfig.EnableMod.Value || __instance.m_mode != Minimap.MapMode.Small || !__instance.m_mapImageSmall)
                return;

            // Scale the sampled map area with the configured inner minimap size
            float hudW = Mathf.Max(50.0f, MiniMapHeeler.Configuration.ModConfig.MinimapWidth.Value);
            float hudH = Mathf.Max(50.0f, MiniMapHeeler.Configuration.ModConfig.MinimapHeight.Value);
            // 12 is the frame padding; a 200 wide map shows 188 units of map image, matching the
            // base the UV scaling divides by.
            float innerW = hudW - 12.0f;
            float innerH = hudH - 12.0f;
            MinimapManager.UpdateViewportUv(__instance, innerW, innerH, centerPoint);
        }
    }
}
