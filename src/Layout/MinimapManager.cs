/*
 * Resizes and repositions the small minimap from configuration. It stacks the minimap around the
 * status effect list and the ship HUD, and replaces the game's zoom stepping and viewport UV
 * sizing. The minimap and HUD each call their Initialize method once to capture native defaults
 * and set a ready flag. ApplyLayout changes size, wind marker and viewport, while ApplyPositions
 * only moves elements. Both do nothing until the minimap is initialized, and HUD pieces are moved
 * only once the HUD is ready. RestoreDefaults puts back the captured values.
 */
using MiniMapHeeler.Configuration;
using UnityEngine;

namespace MiniMapHeeler.Layout;

internal static class MinimapManager
{
    /// <summary>
    /// Fallback values, replaced by the live objects' values on the first Initialize calls.
    /// </summary>
    private static Vector2 s_baseStatusPosition = new(-271, -45);
    private static Vector2 s_baseWindPosition = new(-78, -78);
    public static Vector2 BaseRootSize { get; private set; } = new(200, 200);
    public static Vector2 BaseRootPosition { get; private set; } = new(-40, -40);
    private const float HardcodedDefaultZoom = 0.015f;
    private const float HardcodedMinZoom = 0.002f;
    private const float HardcodedMaxZoom = 1.0f;
    /// <summary>
    /// Vertical gap left between the last status effect row and the top of the shifted minimap.
    /// </summary>
    private const float HardcodedStatusRowsGap = 20;
    /// <summary>
    /// Subtracted from each configured minimap dimension to get the area that actually shows map.
    /// The native 200 minus 12 gives the 188 reference below.
    /// </summary>
    private const float NativeMapPadding = 12;
    private const float NativeMapInnerSize = 188;
    /// <summary>
    /// Horizontal gap between the status effect list and the left edge of whatever sits beside it.
    /// </summary>
    private const float NativeStatusGap = 31;
    /// <summary>
    /// The initialized flags mark that the objects exist. The captured flags make sure defaults are
    /// read only once, so a later call cannot overwrite them with values this class has already
    /// changed.
    /// </summary>
    private static bool s_minimapInitialized;
    private static bool s_hudInitialized;
    private static bool s_capturedMinimapDefaults;
    private static bool s_capturedHudDefaults;

    public static void InitializeMinimap(Minimap minimapInstance)
    {
        if (!s_capturedMinimapDefaults)
        {
            var rootRect = (RectTransform)minimapInstance.m_smallRoot.transform;
            BaseRootPosition = rootRect.anchoredPosition;
            BaseRootSize = rootRect.sizeDelta;
            s_baseWindPosition = minimapInstance.m_windMarker.anchoredPosition;
            s_capturedMinimapDefaults = true;
            Plugin.LogDebug(
                $"Minimap defaults captured: BaseRootSize={BaseRootSize}, BaseRootPosition={BaseRootPosition}, BaseWindPosition={s_baseWindPosition}");
        }
        s_minimapInitialized = true;
        if (ModConfig.Instance.EnableMod.Value)
        {
            // This goes through the patched setter, so the value is clamped. It can also be read
            // as a zoom step if it happens to equal half or 1.5 times the current zoom.
            minimapInstance.SmallZoom = HardcodedDefaultZoom;
        }
        ApplyLayout();
    }

    public static void InitializeHud(Hud hudInstance)
    {
        if (!s_capturedHudDefaults)
        {
            s_baseStatusPosition = hudInstance.m_statusEffectListRoot.anchoredPosition;
            ShipHudLayout.CaptureDefaults(hudInstance);
            s_capturedHudDefaults = true;
            Plugin.LogDebug($"HUD defaults captured: BaseStatusPosition={s_baseStatusPosition}");
        }
        s_hudInitialized = true;
        ApplyLayout();
    }

    /// <summary>
    /// Acts as a Harmony prefix result: true lets the game's setter run, false skips it. It
    /// recognises the game's own step sizes and swaps them for a gentler factor of 1.5. For
    /// example, at 0.015 an incoming 0.0075 becomes 0.01, and an incoming 0.0225 stays 0.0225.
    /// Every result is clamped to [0.002, 1].
    /// </summary>
    public static bool HandleSmallZoomSet(Minimap minimapInstance, float value)
    {
        if (!ModConfig.Instance.EnableMod.Value)
        {
            return true;
        }
        var currentZoom = minimapInstance.SmallZoom;
        var isZoomingInInput = Mathf.Approximately(value, currentZoom * 0.5f);
        var isZoomingOutInput = Mathf.Approximately(value, currentZoom * 1.5f);
        if (isZoomingInInput)
        {
            var newZoom = Mathf.Clamp(currentZoom / 1.5f, HardcodedMinZoom, HardcodedMaxZoom);
            // Writing the backing field instead of SmallZoom avoids re-entering this patched
            // setter.
            minimapInstance.m_smallZoom = newZoom;
            Plugin.LogDebug($"Zoom in: {currentZoom:F4} -> {newZoom:F4}");
            return false;
        }
        if (isZoomingOutInput)
        {
            var newZoom = Mathf.Clamp(currentZoom * 1.5f, HardcodedMinZoom, HardcodedMaxZoom);
            minimapInstance.m_smallZoom = newZoom;
            Plugin.LogDebug($"Zoom out: {currentZoom:F4} -> {newZoom:F4}");
            return false;
        }
        // Any other value, such as one set directly by code, is only clamped.
        minimapInstance.m_smallZoom = Mathf.Clamp(value, HardcodedMinZoom, HardcodedMaxZoom);
        return false;
    }

    public static void HandleCenterMap(Minimap minimapInstance, Vector3 centerPoint)
    {
        if (ModConfig.Instance.EnableMod.Value && minimapInstance.m_mode == Minimap.MapMode.Small)
        {
            UpdateViewportUv(minimapInstance, GetInnerMapSize(), centerPoint);
        }
    }

    /// <summary>
    /// The viewport centre is the given point, else the local player's position, else the world
    /// origin. The UV width scales with the inner map size relative to 188, so a larger minimap
    /// shows more of the world at the same zoom. For example, a 300-unit map has an inner width of
    /// 288, giving 0.015 × 288/188 ≈ 0.023.
    /// </summary>
    private static void UpdateViewportUv(Minimap minimapInstance, Vector2 innerMapSize,
        Vector3? centerWorldPosition = null)
    {
        var worldCenter = Vector3.zero;
        if (centerWorldPosition != null)
        {
            worldCenter = centerWorldPosition.Value;
        }
        else if (Player.m_localPlayer)
        {
            worldCenter = Player.m_localPlayer.transform.position;
        }
        minimapInstance.WorldToMapPoint(worldCenter, out var uvCenterX, out var uvCenterY);
        var rect = minimapInstance.m_mapImageSmall.uvRect;
        rect.width = minimapInstance.SmallZoom * (innerMapSize.x / NativeMapInnerSize);
        rect.height = minimapInstance.SmallZoom * (innerMapSize.y / NativeMapInnerSize);
        // The centre is set after the size. Setting width or height afterwards would keep the
        // rect's minimum corner and shift the centre.
        rect.center = new Vector2(uvCenterX, uvCenterY);
        minimapInstance.m_mapImageSmall.uvRect = rect;
    }

    public static void ApplyLayout()
    {
        // Returns with nothing changed when the mod is disabled or the minimap root is not
        // available yet.
        if (!ModConfig.Instance.EnableMod.Value
            || !TryGetMinimapRoot(out var rootRectTransform))
        {
            return;
        }
        var customSize = new Vector2(
            ModConfig.Instance.MinimapWidth.Value,
            ModConfig.Instance.MinimapHeight.Value);
        rootRectTransform.sizeDelta = customSize;
        PlaceHudElements(rootRectTransform);
        var innerMapSize = GetInnerMapSize();
        // The wind marker sits half the inner size back from the centre, plus 16 on each axis. For
        // example, a 300×300 map gives (-128, -128).
        Minimap.instance.m_windMarker.anchoredPosition = new Vector2(
            -innerMapSize.x / 2 + 16,
            -innerMapSize.y / 2 + 16);
        UpdateViewportUv(Minimap.instance, innerMapSize);
        Minimap.instance.m_pinUpdateRequired = true;
        Plugin.LogDebug($"Layout applied: size=({customSize.x:F0}x{customSize.y:F0})");
    }

    /// <summary>
    /// Lighter than ApplyLayout: it moves the minimap, ship HUD and status list but leaves size,
    /// zoom and viewport alone.
    /// </summary>
    public static void ApplyPositions()
    {
        if (ModConfig.Instance.EnableMod.Value
            && TryGetMinimapRoot(out var rootRectTransform))
        {
            PlaceHudElements(rootRectTransform);
        }
    }

    private static void PlaceHudElements(RectTransform rootRectTransform)
    {
        var minimapPlacement = ModConfig.Instance.MinimapPlacement.Value;
        var shipHudPlacement = ModConfig.Instance.ShipHudPlacement.Value;
        var shipHudShowing = HudLayoutTracker.ShipHudShowing;
        // Detached placement starts from the origin, so the configured offsets alone decide the
        // position.
        var minimapPosition =
            minimapPlacement == MinimapPlacementMode.DetachedFreeMovement
                ? Vector2.zero
                : BaseRootPosition;
        // For example, with 2 rows, a spacing of 40 and the fallback status y of -45, the minimap
        // top goes to -45 - 80 - 20 = -145.
        if (minimapPlacement == MinimapPlacementMode.ShiftBelowStatusEffects
            && HudReady
            && HudLayoutTracker.StatusRowCount > 0)
        {
            var statusRowHeight = HudLayoutTracker.StatusRowCount * Hud.instance.m_statusEffectSpacing;
            minimapPosition.y = s_baseStatusPosition.y - statusRowHeight - HardcodedStatusRowsGap;
        }
        if (shipHudShowing && shipHudPlacement == ShipHudPlacementMode.AboveMinimap)
        {
            // Pushes the minimap down by the scaled ship HUD height to leave room for it above.
            minimapPosition.y -= ShipHudLayout.GetScaledSize().y;
        }
        rootRectTransform.anchoredPosition = minimapPosition + new Vector2(
                ModConfig.Instance.MinimapOffsetX.Value,
                ModConfig.Instance.MinimapOffsetY.Value);
        // The minimap itself is placed even without a HUD; only the HUD pieces wait for it.
        if (!HudReady)
        {
            return;
        }
        var shipHudBounds = ShipHudLayout.Apply(Hud.instance, rootRectTransform);
        // The status list lines up left of the ship HUD when that sits left of the minimap.
        // Otherwise it lines up left of the minimap, whose left edge is taken as its anchored x
        // minus its width.
        var statusRootBaseX =
            shipHudShowing && shipHudPlacement == ShipHudPlacementMode.LeftOfMinimap
                ? shipHudBounds.xMin
                : rootRectTransform.anchoredPosition.x - rootRectTransform.sizeDelta.x;
        var statusRootX =
            minimapPlacement == MinimapPlacementMode.ShiftBelowStatusEffects
                ? BaseRootPosition.x
                : statusRootBaseX - NativeStatusGap;
        Hud.instance.m_statusEffectListRoot.anchoredPosition = new Vector2(statusRootX, s_baseStatusPosition.y);
        Plugin.LogDebug(
            $"HUD positions applied: minimap={rootRectTransform.anchoredPosition}, statusX={statusRootX:F0}, "
            + $"statusRows={HudLayoutTracker.StatusRowCount}, shipHudShowing={shipHudShowing}, minimapPlacement={minimapPlacement}");
    }

    /// <summary>
    /// Runs whether or not the mod is enabled, and restores only the parts whose objects are
    /// available.
    /// </summary>
    public static void RestoreDefaults()
    {
        if (TryGetMinimapRoot(out var rootRectTransform))
        {
            rootRectTransform.sizeDelta = BaseRootSize;
            rootRectTransform.anchoredPosition = BaseRootPosition;
            Minimap.instance.m_windMarker.anchoredPosition = s_baseWindPosition;
            // Goes through the patched setter: it applies directly when the mod is disabled and is
            // clamped when the mod is enabled.
            Minimap.instance.SmallZoom = 0.01f;
            // The native inner size makes the UV scale factor exactly 1.
            UpdateViewportUv(Minimap.instance, new Vector2(NativeMapInnerSize, NativeMapInnerSize));
            Minimap.instance.m_pinUpdateRequired = true;
        }
        if (HudReady)
        {
            Hud.instance.m_statusEffectListRoot.anchoredPosition = s_baseStatusPosition;
            ShipHudLayout.Restore(Hud.instance);
        }
        Plugin.LogDebug("Restored base game minimap and HUD layout defaults.");
    }

    private static Vector2 GetInnerMapSize()
    {
        return new Vector2(
            ModConfig.Instance.MinimapWidth.Value - NativeMapPadding,
            ModConfig.Instance.MinimapHeight.Value - NativeMapPadding);
    }

    /// <summary>
    /// Unity's object truth test is used, so a destroyed HUD counts as not ready.
    /// </summary>
    private static bool HudReady => s_hudInitialized && Hud.instance;

    private static bool TryGetMinimapRoot(out RectTransform rootRectTransform)
    {
        // Cleared first so every false result leaves the out value null.
        rootRectTransform = null;
        return s_minimapInitialized
               && Minimap.instance
               && Minimap.instance.m_smallRoot.TryGetComponent(out rootRectTransform);
    }
}
