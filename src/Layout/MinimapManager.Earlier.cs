/*
 * Resizes and moves the game's small corner minimap and the HUD status-effect list, and can put
 * both back. InitializeMinimap and InitializeHud each capture the native positions once into the
 * static Base fields, set their ready flag and call ApplyLayout. ApplyLayout does nothing until
 * the minimap is ready, and it moves the status list only once the HUD is ready too. It sizes and
 * places the map root from config, moves the status list and the wind marker, widens the texture
 * viewport so a larger map shows more of the world, and refreshes the pins. RestoreDefaults writes
 * the captured values back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MiniMapHeeler.Layout
{
    internal static class MinimapManager
    {
        // Layout offset constants
        public const float HardcodedStatusEffectsClearance = 220.0f;
        /// <summary>
        /// This is the padding summed across both sides. A 200-wide root leaves a 200 - 12 = 188
        /// inner area, which is NativeMapInnerSize.
        /// </summary>
        public const float NativeMapPadding = 12.0f;
        public const float NativeMapInnerSize = 188.0f;
        /// <summary>
        /// This is the horizontal gap kept between the right edge of the status list and the map's
        /// left edge.
        /// </summary>
        public const float NativeStatusGap = 31.0f;

        // Native coordinate reference states
        internal static Vector2 BaseRootSize = new Vector2(200f, 200f);
        /// <summary>
        /// These values hold only until the first initialization overwrites them from the live
        /// transforms, and they remain as fallbacks if a component is missing.
        /// </summary>
        internal static Vector2 BaseRootPosition = new Vector2(-40f, -40f);
        internal static Vector2 BaseStatusPosition = new Vector2(-271f, -45f);
        internal static Vector2 BaseWindPosition = new Vector2(-78f, -78f);
        
        /// <summary>
        /// Once set, these flags stay true. They gate ApplyLayout and RestoreDefaults so those
        /// methods touch only objects that have been seen.
        /// </summary>
        internal static bool MinimapInitialized = false;
        internal static bool HudInitialized = false;

        /// <summary>
        /// Capturing once matters. A later capture would record positions that ApplyLayout had
        /// already moved as the native ones, so offsets would stack and RestoreDefaults could no
        /// longer return to the game's layout.
        /// </summary>
        private static bool s_capturedMinimapDefaults = false;
        private static bool s_capturedHudDefaults = false;

        internal static void InitializeMinimap(Minimap minimapInstance)
        {
            if (!s_capturedMinimapDefaults)
            {
                if (minimapInstance.m_smallRoot != null)
                {
                    var rt = minimapInstance.m_smallRoot.GetComponent<RectTransform>();
                    if (rt != null)
                    {
                        BaseRootPosition = rt.anchoredPosition;
                        BaseRootSize = rt.sizeDelta;
                    }
                }

                if (minimapInstance.m_windMarker != null)
                {
                    BaseWindPosition = minimapInstance.m_windMarker.anchoredPosition;
                }

                s_capturedMinimapDefaults = true;
                Plugin.LogDebug($"Minimap defaults captured: BaseRootSize={BaseRootSize}, BaseRootPosition={BaseRootPosition}, BaseWindPosition={BaseWindPosition}");
            }

            // This flag is set before ApplyLayout, which returns early while it is false.
            MinimapInitialized = true;
            // Initialize zoom scale factor manually
            if (MiniMapHeeler.Configuration.ModConfig.EnableMod.Value)
            {
                // SmallZoom scales the viewport width in UpdateViewportUv. RestoreDefaults sets it
                // back to 0.010.
                minimapInstance.SmallZoom = 0.015f;
            }
            ApplyLayout();
        }

        internal static void InitializeHud(Hud hudInstance)
        {
            if (!s_capturedHudDefaults)
            {
                if (hudInstance.m_statusEffectListRoot != null)
                {
                    BaseStatusPosition = hudInstance.m_statusEffectListRoot.anchoredPosition;
                }

                s_capturedHudDefaults = true;
                Plugin.LogDebug($"HUD defaults captured: BaseStatusPosition={BaseStatusPosition}");
            }

            HudInitialized = true;
            ApplyLayout();
        }

        /// <summary>
        /// Sets the small map's UV rect. Its size is SmallZoom times the ratio of the inner size to
        /// 188, and it is centered on the focus point's map coordinates. For example, with
        /// SmallZoom 0.015 and a 400-wide map, the inner width is 388 and the UV width is 0.015 ×
        /// 388 / 188 ≈ 0.031.
        /// </summary>
        internal static void UpdateViewportUv(Minimap minimapInstance, float innerWidth, float innerHeight, Vector3? centerWorldPosition = null)
        {
            if (minimapInstance == null || minimapInstance.m_mapImageSmall == null)
                return;

            // Falls back to the local player's position and then to the world origin.
            Vector3 focusPos = centerWorldPosition ?? (Player.m_localPlayer != null ? Player.m_localPlayer.transform.position : Vector3.zero);
            minimapInstance.WorldToMapPoint(focusPos, out float ux, out float uy);

            var uv = minimapInstance.m_mapImageSmall.uvRect;
            uv.width = minimapInstance.SmallZoom * (innerWidth / NativeMapInnerSize);
            uv.height = minimapInstance.SmallZoom * (innerHeight / NativeMapInnerSize);
            // The center is set after the size because Rect.center moves the rect while keeping
            // its size, so the new width and height stay centered on the focus point.
            uv.center = new Vector2(ux, uy);

            minimapInstance.m_mapImageSmall.uvRect = uv;
        }

        internal static void ApplyLayout()
        {
            if (!MinimapInitialized || Minimap.instance == null || Minimap.instance.m_smallRoot == null)
                return;

            if (!MiniMapHeeler.Configuration.ModConfig.EnableMod.Value)
            {
                RestoreDefaults();
                return;
            }

            // This floor of 50 guards against values below the range; config values are already
            // clamped to at least 100.
            float width = Mathf.Max(50.0f, MiniMapHeeler.Configuration.ModConfig.MinimapWidth.Value);
            float height = Mathf.Max(50.0f, MiniMapHeeler.Configuration.ModConfig.MinimapHeight.Value);

            if (!Minimap.instance.m_smallRoot.TryGetComponent<RectTransform>(out RectTransform rect))
                return;

            rect.sizeDelta = new Vector2(width, height);

            // With default captures, the status y of -45 gives a map y of -45 - 220 = -265, plus
            // the vertical offset.
            if (MiniMapHeeler.Configuration.ModConfig.ShiftBelowStatusEffects.Value && HudInitialized)
            {
                // Use a hardcoded clearance height instead of native offset placements to guarantee absolute
                // clearance of all status icons/sub-elements (which are listed centered underneath the root anchor).
                float targetY = BaseStatusPosition.y - HardcodedStatusEffectsClearance + MiniMapHeeler.Configuration.ModConfig.PositionOffsetY.Value;
                rect.anchoredPosition = new Vector2(BaseRootPosition.x + MiniMapHeeler.Configuration.ModConfig.PositionOffsetX.Value, targetY);
            }
            else
            {
                // With no offsets, this returns the captured native position, for example (-40,
                // -40).
                rect.anchoredPosition = new Vector2(
                    BaseRootPosition.x + MiniMapHeeler.Configuration.ModConfig.PositionOffsetX.Value,
                    BaseRootPosition.y + MiniMapHeeler.Configuration.ModConfig.PositionOffsetY.Value);
            }

            // Reposition the status effect list container
            if (HudInitialized && Hud.instance && Hud.instance.m_statusEffectListRoot)
            {
                if (MiniMapHeeler.Configuration.ModConfig.ShiftBelowStatusEffects.Value)
                {
                    // Move status icons to the minimap's native horizontal position, keeping their height
                    Hud.instance.m_statusEffectListRoot.anchoredPosition = new Vector2(BaseRootPosition.x, BaseStatusPosition.y);
                }
                else
                {
                    // Maintain standard gap of 31px from the chosen minimap edge coordinate
                    float statusTargetX = BaseRootPosition.x + MiniMapHeeler.Configuration.ModConfig.PositionOffsetX.Value - width - NativeStatusGap;
                    // At the default width and no offset, -40 + 0 - 200 - 31 = -271, which matches
                    // the native status x, so only extra width pushes the list further left.
                    Hud.instance.m_statusEffectListRoot.anchoredPosition = new Vector2(statusTargetX, BaseStatusPosition.y);
                }
            }

            // Keep the wind marker in the lower-left corner of the resized minimap
            if (Minimap.instance.m_windMarker)
            {
                float halfInnerWidth = (width - NativeMapPadding) / 2.0f;
                float halfInnerHeight = (height - NativeMapPadding) / 2.0f;
                // At the default size of 200, the half inner size is 94 and -94 + 16 = -78, which
                // reproduces the native wind marker position.
                Minimap.instance.m_windMarker.anchoredPosition = new Vector2(-halfInnerWidth + 16f, -halfInnerHeight + 16f);
            }

            // Directly calculate uvRect viewports to expand world map sampling
            float innerWidth = width - NativeMapPadding;
            float innerHeight = height - NativeMapPadding;

            // Passes the padded inner size so the sampled world area grows in proportion to the
            // visible map area.
            UpdateViewportUv(Minimap.instance, innerWidth, innerHeight);

            // Update world pin visibility coordinates
            Minimap.instance.m_pinUpdateRequired = true;
            // The flag marks the pins for the game's own update, and the direct call then redraws
            // them at once against the new size.
            RefreshPins();

            Plugin.LogDebug($"Layout applied: size=({width:F0}x{height:F0}), pos={rect.anchoredPosition}, " +
                $"statusPos={(Hud.instance && Hud.instance.m_statusEffectListRoot ? Hud.instance.m_statusEffectListRoot.anchoredPosition.ToString() : "N/A")}, " +
                $"shiftBelow={MiniMapHeeler.Configuration.ModConfig.ShiftBelowStatusEffects.Value}");
        }

        /// <summary>
        /// Catches any exception from UpdatePins so that a layout change still completes. It logs a
        /// short warning and writes the full exception only when debug logs are on.
        /// </summary>
        internal static void RefreshPins()
        {
            if (!MinimapInitialized || !Minimap.instance)
                return;

            try
            {
                Minimap.instance.UpdatePins();
            }
            catch (Exception ex)
            {
                Plugin.Log.LogWarning($"Failed to update minimap pins: {ex.Message}");
                Plugin.LogDebug($"UpdatePins exception details: {ex}");
            }
        }

        /// <summary>
        /// The minimap part and the HUD part are guarded separately, so the status list is still
        /// restored when the minimap is not ready, and the other way round.
        /// </summary>
        internal static void RestoreDefaults()
        {
            if (MinimapInitialized && Minimap.instance && Minimap.instance.m_smallRoot)
            {
                if (Minimap.instance.m_smallRoot.TryGetComponent<RectTransform>(out RectTransform rect))
                {
                    rect.sizeDelta = BaseRootSize;
                    rect.anchoredPosition = BaseRootPosition;
                }

                if (Minimap.instance.m_windMarker)
                {
                    Minimap.instance.m_windMarker.anchoredPosition = BaseWindPosition;
                }

                Minimap.instance.SmallZoom = 0.010f;
                // With an inner size of 188, the ratio is 1, so the UV rect is exactly SmallZoom
                // wide and high around the player.
                UpdateViewportUv(Minimap.instance, NativeMapInnerSize, NativeMapInnerSize);

                Minimap.instance.m_pinUpdateRequired = true;
                RefreshPins();
            }

            if (HudInitialized && Hud.instance && Hud.instance.m_statusEffectListRoot)
            {
                Hud.instance.m_statusEffectListRoot.anchoredPosition = BaseStatusPosition;
            }

            Plugin.LogDebug("Restored native minimap and HUD layout defaults.");
        }
    }
}
