/*
 * Checks the plugin's changes to the game's Minimap: how the small zoom setter rounds and clamps,
 * how CenterMap shapes the view only in small mode, and that returning to small mode restores the
 * configured size.
 */
using MiniMapHeeler.Configuration;
using UnityEngine;
using Xunit;

namespace MiniMapHeeler.Tests;

public class MinimapTests
{
    [Fact]
    public void SmallZoom_GameStepsBecomeEven_OtherValuesClamped()
    {
        using var host = new GameHost();
        host.StartGame();
        // 0.015 × 0.5 = 0.0075 becomes 0.01, and 0.01 × 1.5 stays 0.015; other values are clamped
        // to the range 0.002 through 1.
        host.Minimap.SmallZoom = host.Minimap.SmallZoom * 0.5f;
        Assert.Equal(0.01f, host.Minimap.SmallZoom, 5);
        host.Minimap.SmallZoom = host.Minimap.SmallZoom * 1.5f;
        Assert.Equal(0.015f, host.Minimap.SmallZoom, 5);
        host.Minimap.SmallZoom = 5;
        Assert.Equal(1, host.Minimap.SmallZoom);
        host.Minimap.SmallZoom = 0.0001f;
        Assert.Equal(0.002f, host.Minimap.SmallZoom);

        // With the mod disabled, the setter stores values unchanged.
        ModConfig.Instance.EnableMod.Value = false;
        host.Minimap.SmallZoom = 5;
        Assert.Equal(5, host.Minimap.SmallZoom);
    }

    [Fact]
    public void CenterMap_ResizesTheViewInTheSmallMapOnly()
    {
        using var host = new GameHost();
        ModConfig.Instance.MinimapWidth.Value = 300;
        host.StartGame();
        host.Minimap.CenterMap(new Vector3(-1000, 0, 2000));
        var uv = host.Minimap.m_mapImageSmall.uvRect;
        // Only the width differs from 200, so only x is scaled; x -1000 centres the view at 0.45.
        GameHost.Near(new Vector2(0.015f * 288 / 188, 0.015f), uv.size);
        GameHost.Near(new Vector2(0.45f, 0.6f), uv.center);

        host.Minimap.SetMapMode(Minimap.MapMode.Large);
        host.Minimap.CenterMap(new Vector3(-1000, 0, 2000));
        GameHost.Near(new Vector2(0.015f, 0.015f), host.Minimap.m_mapImageSmall.uvRect.size);
    }

    [Fact]
    public void SetMapMode_ReappliesTheLayoutWhenBackToSmall()
    {
        using var host = new GameHost();
        host.StartGame();
        host.Root.sizeDelta = new Vector2(50, 50);
        // Large mode leaves a hand-set size alone.
        host.Minimap.SetMapMode(Minimap.MapMode.Large);
        GameHost.Near(new Vector2(50, 50), host.Root.sizeDelta);

        host.Minimap.SetMapMode(Minimap.MapMode.Small);
        GameHost.Near(new Vector2(200, 200), host.Root.sizeDelta);
    }
}
