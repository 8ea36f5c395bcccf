/*
 * Checks where the plugin puts the small map, its wind marker and view, the status-effect list and
 * the ship HUD group. Each test starts a fresh GameHost, changes ModConfig values and compares
 * positions with numbers worked from the default layout. In that layout the map is 200 by 200 at
 * (-40, -40), the wind marker at (-78, -78), the status list at (-271, -45) and the speed icon at
 * (-140, -290). A setting changed after StartGame takes effect at once, so positions are read
 * right after each assignment.
 */
using MiniMapHeeler.Configuration;
using UnityEngine;
using Xunit;

namespace MiniMapHeeler.Tests;

public class LayoutTests
{
    [Fact]
    public void MinimapStart_ResizesTheMapAroundTheLocalPlayer()
    {
        using var host = new GameHost();
        ModConfig.Instance.MinimapWidth.Value = 300;
        ModConfig.Instance.MinimapHeight.Value = 250;
        host.StartGame(1000, 2000);

        GameHost.Near(new Vector2(300, 250), host.Root.sizeDelta);
        // The marker moves by half the size growth from (-78, -78): -78 - 100 / 2 = -128 and -78 -
        // 50 / 2 = -103.
        GameHost.Near(new Vector2(-128, -103), host.Minimap.m_windMarker.anchoredPosition);
        Assert.Equal(0.015f, host.Minimap.SmallZoom);
        var uv = host.Minimap.m_mapImageSmall.uvRect;
        // Each axis scales the 0.015 zoom by its size less 12 over 188, the default 200 less 12:
        // 288 / 188 across and 238 / 188 up.
        GameHost.Near(new Vector2(0.015f * 288 / 188, 0.015f * 238 / 188), uv.size);
        // Every 1000 world units move the centre 0.05 from 0.5, so x 1000 and z 2000 give 0.55 and
        // 0.6.
        GameHost.Near(new Vector2(0.55f, 0.6f), uv.center);
        Assert.True(host.Minimap.m_pinUpdateRequired);

        // With no local player the view centres on the world origin.
        Player.m_localPlayer = null;
        ModConfig.Instance.MinimapWidth.Value = 250;
        GameHost.Near(new Vector2(0.5f, 0.5f), host.Minimap.m_mapImageSmall.uvRect.center);
    }

    [Fact]
    public void MinimapPlacement_EachModeAddsTheOffsets()
    {
        using var host = new GameHost();
        ModConfig.Instance.MinimapOffsetX.Value = 10;
        ModConfig.Instance.MinimapOffsetY.Value = -20;
        host.StartGame();
        // The default (-40, -40) plus the offsets gives (-30, -60).
        GameHost.Near(new Vector2(-30, -60), host.Root.anchoredPosition);

        ModConfig.Instance.MinimapPlacement.Value = MinimapPlacementMode.ShiftBelowStatusEffects;
        GameHost.Near(new Vector2(-30, -60), host.Root.anchoredPosition);
        host.ShowEffects(5);
        // Five effects fill two 55-high rows; -45 - 110 - 20 is the -175 the last test gets
        // without offsets, and the Y offset adds -20 more.
        GameHost.Near(new Vector2(-30, -45 - 2 * 55 - 20 - 20), host.Root.anchoredPosition);

        ModConfig.Instance.MinimapPlacement.Value = MinimapPlacementMode.DetachedFreeMovement;
        GameHost.Near(new Vector2(10, -20), host.Root.anchoredPosition);
    }

    [Fact]
    public void StatusList_GoesLeftOfTheMap_OrToItsNativeXWhenShiftedBelow()
    {
        using var host = new GameHost();
        host.StartGame();
        // The list sits 31 left of the map's left edge at -40 - 200 = -240; widening the map by
        // 100 moves it to -371.
        GameHost.Near(new Vector2(-271, -45), host.Hud.m_statusEffectListRoot.anchoredPosition);
        ModConfig.Instance.MinimapWidth.Value = 300;
        GameHost.Near(new Vector2(-371, -45), host.Hud.m_statusEffectListRoot.anchoredPosition);

        ModConfig.Instance.MinimapPlacement.Value = MinimapPlacementMode.ShiftBelowStatusEffects;
        GameHost.Near(new Vector2(-40, -45), host.Hud.m_statusEffectListRoot.anchoredPosition);
    }

    [Fact]
    public void StatusList_GoesLeftOfTheShipHud_OnlyWhileItShowsLeftOfTheMap()
    {
        using var host = new GameHost();
        ModConfig.Instance.ShipHudPlacement.Value = ShipHudPlacementMode.LeftOfMinimap;
        host.StartGame();
        GameHost.Near(new Vector2(-271, -45), host.Hud.m_statusEffectListRoot.anchoredPosition);

        // The group is 96 wide and hangs from the map's top-left corner at -240.
        host.ShowShipHud(true);
        GameHost.Near(new Vector2(-240 - 96 - 31, -45), host.Hud.m_statusEffectListRoot.anchoredPosition);
    }

    [Fact]
    public void ShipHud_PlacedScaledAndOffsetPerPlacement()
    {
        using var host = new GameHost();
        ModConfig.Instance.MinimapWidth.Value = 300;
        host.StartGame();
        // Default keeps the group under the map's bottom centre, which moved 50 left.
        GameHost.Near(new Vector2(-190, -290), host.SpeedIcon.anchoredPosition);

        ModConfig.Instance.MinimapWidth.Value = 200;
        ModConfig.Instance.ShipHudOffsetX.Value = 10;
        ModConfig.Instance.ShipHudOffsetY.Value = -5;
        ModConfig.Instance.ShipHudScale.Value = 2;
        ModConfig.Instance.ShipHudPlacement.Value = ShipHudPlacementMode.BelowMinimap;
        GameHost.Near(new Vector2(-208, -341), host.SpeedIcon.anchoredPosition);
        GameHost.Near(new Vector2(-88, -341), host.Hud.m_shipWindIndicatorRoot.anchoredPosition);
        Assert.Equal(2, host.Hud.m_shipWindIndicatorRoot.localScale.x);

        ModConfig.Instance.ShipHudPlacement.Value = ShipHudPlacementMode.FullyDetachedVertical;
        // Gives (-86, -65): the offset plus twice the icon's default position shifted by (92,
        // 260).
        GameHost.Near(new Vector2(10 + (-140 + 92) * 2, -5 + (-290 + 260) * 2), host.SpeedIcon.anchoredPosition);
    }

    [Fact]
    public void ShipHudAboveMinimap_MovesTheMapDownOnlyWhileItShows()
    {
        using var host = new GameHost();
        ModConfig.Instance.ShipHudPlacement.Value = ShipHudPlacementMode.AboveMinimap;
        ModConfig.Instance.ShipHudScale.Value = 2;
        host.StartGame();
        GameHost.Near(new Vector2(-40, -40), host.Root.anchoredPosition);

        host.ShowShipHud(true);
        // While the ship HUD shows, the map drops by 96 times the scale of 2; hiding the ship HUD
        // puts the map back.
        GameHost.Near(new Vector2(-40, -40 - 96 * 2), host.Root.anchoredPosition);
        host.ShowShipHud(false);
        GameHost.Near(new Vector2(-40, -40), host.Root.anchoredPosition);
    }

    [Fact]
    public void HudLateUpdate_ReappliesPositionsOnlyWhenRowsOrShipHudChange()
    {
        using var host = new GameHost();
        ModConfig.Instance.MinimapPlacement.Value = MinimapPlacementMode.ShiftBelowStatusEffects;
        host.StartGame();
        host.ShowEffects(5);
        GameHost.Near(new Vector2(-40, -175), host.Root.anchoredPosition);

        // Zeroing the root reveals whether a frame reapplies the layout: six effects keep the rows
        // of five, so the root stays at zero.
        host.Root.anchoredPosition = Vector2.zero;
        host.ShowEffects(6);
        GameHost.Near(Vector2.zero, host.Root.anchoredPosition);

        // Nine effects add a third row, 55 lower at -230, and showing the ship HUD alone also
        // reapplies that position.
        host.ShowEffects(9);
        GameHost.Near(new Vector2(-40, -230), host.Root.anchoredPosition);
        host.Root.anchoredPosition = Vector2.zero;
        host.ShowShipHud(true);
        GameHost.Near(new Vector2(-40, -230), host.Root.anchoredPosition);
    }
}
