/*
 * Tracks two HUD facts that decide where the minimap and its neighbours go: how many rows the
 * status effect list fills and whether the ship HUD is active. It is polled each HUD update and
 * asks for a new layout only when one of them changes.
 */
using MiniMapHeeler.Patches;
using UnityEngine;

namespace MiniMapHeeler.Layout;

internal static class HudLayoutTracker
{
    public static int StatusRowCount { get; private set; }
    public static bool ShipHudShowing { get; private set; }

    public static void CheckForChanges(Hud hudInstance)
    {
        // Partial rows count as whole rows. For example, 5 effects at 4 per row gives ceil(1.25) =
        // 2 rows.
        var statusRowCount = Mathf.CeilToInt((float)hudInstance.m_statusEffects.Count / hudInstance.m_effectsPerRow);
        var shipHudShowing = hudInstance.m_shipHudRoot.activeSelf;
        // The stored values start at 0 and false, so a first poll with no effects and no ship HUD
        // triggers nothing.
        if (statusRowCount == StatusRowCount && shipHudShowing == ShipHudShowing)
        {
            return;
        }
        StatusRowCount = statusRowCount;
        ShipHudShowing = shipHudShowing;
        MinimapManager.ApplyPositions();
    }
}
