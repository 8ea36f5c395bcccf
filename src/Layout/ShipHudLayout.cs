/*
 * Lays out the two ship HUD pieces, the speed icon and the wind indicator, as one group relative
 * to the minimap. CaptureDefaults must run first: it records their native positions and
 * half-extents. Apply then works out a bounding rect for the group and a matching pair of anchor
 * points, one on the minimap and one on the group. It translates and scales both pieces so the
 * group anchor lands on the minimap anchor plus the configured offset. The placed bounds it
 * returns let MinimapManager align the status list. Horizontal modes move the wind indicator
 * beside the speed icon.
 */
using MiniMapHeeler.Configuration;
using UnityEngine;

namespace MiniMapHeeler.Layout;

internal static class ShipHudLayout
{
    /// <summary>
    /// Normalized points within a Rect, with y = 1 at the top (yMax).
    /// </summary>
    private static readonly Vector2 TopLeft = new(0, 1);
    private static readonly Vector2 TopRight = new(1, 1);
    private static readonly Vector2 TopCenter = new(0.5f, 1);
    private static readonly Vector2 BottomCenter = new(0.5f, 0);
    private static Vector2 s_baseSpeedIconPosition;
    private static Vector2 s_baseWindIndicatorPosition;
    private static Vector2 s_speedIconExtents;
    private static Vector2 s_windIndicatorExtents;

    public static void CaptureDefaults(Hud hudInstance)
    {
        // The speed icon is the RectTransform that parents the rudder.
        var speedIcon = GetSpeedIcon(hudInstance);
        var windIndicatorRect = hudInstance.m_shipWindIcon.rectTransform;
        s_baseSpeedIconPosition = speedIcon.anchoredPosition;
        s_baseWindIndicatorPosition = hudInstance.m_shipWindIndicatorRoot.anchoredPosition;
        s_speedIconExtents = speedIcon.sizeDelta / 2;

        // Distance of the wind icon from the indicator root plus half its width. Used as a square
        // half-extent, this covers the icon in any direction around the root.
        var windReach = windIndicatorRect.anchoredPosition.magnitude + windIndicatorRect.sizeDelta.x / 2;
        s_windIndicatorExtents = new Vector2(windReach, windReach);
        Plugin.LogDebug(
            $"Ship HUD defaults captured: speedIcon={s_baseSpeedIconPosition}, windIndicator={s_baseWindIndicatorPosition}, windReach={windReach:F1}");
    }

    /// <summary>
    /// Used by MinimapManager to lower the minimap when the ship HUD goes above it.
    /// </summary>
    public static Vector2 GetScaledSize()
    {
        return GetGroupRect(GetWindIndicatorCenter(ModConfig.Instance.ShipHudPlacement.Value)).size
               * ModConfig.Instance.ShipHudScale.Value;
    }

    public static Rect Apply(Hud hudInstance, RectTransform minimapRectTransform)
    {
        var placement = ModConfig.Instance.ShipHudPlacement.Value;
        var windIndicatorCenter = GetWindIndicatorCenter(placement);
        var groupRect = GetGroupRect(windIndicatorCenter);
        var minimapPivot = minimapRectTransform.pivot;
        // Both rects have their lower-left corner at position minus size times pivot. For example,
        // position (-40, -40), size 200 and pivot (1, 1) give a rect starting at (-240, -240).
        var minimapRect = GetHudRect(
            minimapRectTransform.anchoredPosition,
            minimapRectTransform.sizeDelta,
            minimapPivot);
        var baseMinimapRect = GetHudRect(
            MinimapManager.BaseRootPosition,
            MinimapManager.BaseRootSize,
            minimapPivot);
        // The first anchor is on the minimap and the second on the group. In detached modes the
        // parent anchor is the origin, so only offsets place the group. In any other mode the
        // pieces keep, at scale 1 and zero offset, their native offset from the minimap's bottom
        // centre as the minimap moves.
        var (parentAnchor, targetAnchor) = placement switch
        {
            ShipHudPlacementMode.FullyDetachedVertical or ShipHudPlacementMode.FullyDetachedHorizontal => (
                Vector2.zero,
                Rect.NormalizedToPoint(groupRect, TopRight)),
            ShipHudPlacementMode.BelowMinimap => (
                Rect.NormalizedToPoint(minimapRect, BottomCenter),
                Rect.NormalizedToPoint(groupRect, TopCenter)),
            ShipHudPlacementMode.LeftOfMinimap => (
                Rect.NormalizedToPoint(minimapRect, TopLeft),
                Rect.NormalizedToPoint(groupRect, TopRight)),
            ShipHudPlacementMode.AboveMinimap => (
                Rect.NormalizedToPoint(minimapRect, TopCenter),
                Rect.NormalizedToPoint(groupRect, BottomCenter)),
            _ => (
                Rect.NormalizedToPoint(minimapRect, BottomCenter),
                Rect.NormalizedToPoint(baseMinimapRect, BottomCenter))
        };
        var groupTarget = parentAnchor + new Vector2(ModConfig.Instance.ShipHudOffsetX.Value, ModConfig.Instance.ShipHudOffsetY.Value);
        var scale = ModConfig.Instance.ShipHudScale.Value;
        // Each piece is scaled about the target anchor. For example, at scale 0.5 a piece 40 units
        // right of the anchor ends up 20 units right of groupTarget.
        var speedIconPosition = groupTarget + (s_baseSpeedIconPosition - targetAnchor) * scale;
        var windIndicatorPosition = groupTarget + (windIndicatorCenter - targetAnchor) * scale;
        Place(GetSpeedIcon(hudInstance), speedIconPosition, scale);
        Place(hudInstance.m_shipWindIndicatorRoot, windIndicatorPosition, scale);
        var placedBounds = new Rect(
            groupTarget + (groupRect.position - targetAnchor) * scale,
            groupRect.size * scale);
        Plugin.LogDebug(
            $"Ship HUD layout applied: placement={placement}, scale={scale:F2}, speedIcon={speedIconPosition}, "
            + $"windIndicator={windIndicatorPosition}, bounds={placedBounds}");
        return placedBounds;
    }

    public static void Restore(Hud hudInstance)
    {
        Place(GetSpeedIcon(hudInstance), s_baseSpeedIconPosition, 1);
        Place(hudInstance.m_shipWindIndicatorRoot, s_baseWindIndicatorPosition, 1);
    }

    /// <summary>
    /// Vertical modes keep the native wind position. Horizontal ones put it level with the speed
    /// icon, at their native distance to the right. For example, speed icon (0, 0) and wind (0,
    /// -60) give (60, 0).
    /// </summary>
    private static Vector2 GetWindIndicatorCenter(ShipHudPlacementMode placement)
    {
        var horizontal = placement is
            ShipHudPlacementMode.BelowMinimap or ShipHudPlacementMode.AboveMinimap or ShipHudPlacementMode.FullyDetachedHorizontal;
        if (!horizontal)
        {
            return s_baseWindIndicatorPosition;
        }
        var horizontalOffset = Vector2.Distance(s_baseSpeedIconPosition, s_baseWindIndicatorPosition);
        return s_baseSpeedIconPosition + new Vector2(horizontalOffset, 0);
    }

    /// <summary>
    /// The union of both pieces' boxes in native, unscaled coordinates.
    /// </summary>
    private static Rect GetGroupRect(Vector2 windIndicatorCenter)
    {
        var min = Vector2.Min(s_baseSpeedIconPosition - s_speedIconExtents, windIndicatorCenter - s_windIndicatorExtents);
        var max = Vector2.Max(s_baseSpeedIconPosition + s_speedIconExtents, windIndicatorCenter + s_windIndicatorExtents);
        return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
    }

    private static RectTransform GetSpeedIcon(Hud hudInstance)
    {
        return (RectTransform)hudInstance.m_rudder.transform.parent;
    }

    private static Rect GetHudRect(Vector2 anchoredPosition, Vector2 size, Vector2 pivot)
    {
        return new Rect(anchoredPosition - Vector2.Scale(size, pivot), size);
    }

    /// <summary>
    /// The z scale stays 1, and only x and y follow the layout scale.
    /// </summary>
    private static void Place(RectTransform piece, Vector2 anchoredPosition, float scale)
    {
        piece.anchoredPosition = anchoredPosition;
        piece.localScale = new Vector3(scale, scale, 1);
    }
}
