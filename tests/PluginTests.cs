/*
 * Checks loading and unloading the plugin: the settings file written or read back, the load
 * message, the Harmony patches installed and removed, and how setting changes reapply or undo the
 * layout. A zoom of 0.015 after StartGame shows the patches are active; 0.01 is the game's own
 * value.
 */
using System.IO;
using HarmonyLib;
using MiniMapHeeler.Configuration;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace MiniMapHeeler.Tests;

public class PluginTests
{
    [Fact]
    public void Load_WritesDefaultsPatchesTheGameAndLogs_DestroyUnpatches()
    {
        using var host = new GameHost();
        Assert.Contains("MinimapWidth = 200", File.ReadAllText(GameHost.SettingsPath));
        Assert.Contains("MiniMapHeeler v1.2.1 loaded successfully.", host.Log);
        host.StartGame();
        Assert.Equal(0.015f, host.Minimap.SmallZoom);

        host.DestroyPlugin();
        // No patches remain under the mod's id, so the zoom setter no longer clamps 5 to 1.
        Assert.False(Harmony.HasAnyPatches(Plugin.ModGUID));
        host.Minimap.SmallZoom = 5;
        Assert.Equal(5, host.Minimap.SmallZoom);
    }

    [Fact]
    public void Load_ReadsStoredValuesBack_ClampedIntoRange()
    {
        // Seeded settings text is read back; 300.5 stays as is, while 5000 lies outside the height
        // range and is clamped to 1080.
        using var host = new GameHost("[2 - Dimensions]\nMinimapWidth = 300.5\nMinimapHeight = 5000\n"
            + "[3 - HUD Placement]\nMinimapPlacement = DetachedFreeMovement\n");
        Assert.Equal(300.5f, ModConfig.Instance.MinimapWidth.Value);
        Assert.Equal(1080, ModConfig.Instance.MinimapHeight.Value);
        Assert.Equal(MinimapPlacementMode.DetachedFreeMovement, ModConfig.Instance.MinimapPlacement.Value);
    }

    [Fact]
    public void Load_WithoutGraphicsDevice_BindsSettingsAndPatchesNothing()
    {
        // SystemInfo is static, so the null device is set back to Vulkan in finally for the other
        // tests.
        SystemInfo.graphicsDeviceType = GraphicsDeviceType.Null;
        try
        {
            using var host = new GameHost();
            Assert.NotNull(ModConfig.Instance.EnableMod);
            Assert.DoesNotContain("loaded", host.Log);
            host.StartGame();
            // Settings are bound but nothing is patched, so the game's 0.01 zoom remains.
            Assert.Equal(0.01f, host.Minimap.SmallZoom);
        }
        finally
        {
            SystemInfo.graphicsDeviceType = GraphicsDeviceType.Vulkan;
        }
    }

    [Fact]
    public void SettingChange_ReappliesLayout_AndEnableModOffRestoresTheGame()
    {
        using var host = new GameHost();
        host.StartGame();
        host.ShowShipHud(true);
        ModConfig.Instance.MinimapWidth.Value = 300;
        ModConfig.Instance.MinimapOffsetY.Value = -10;
        ModConfig.Instance.ShipHudScale.Value = 2;
        // The height clamps on assignment as well as on load.
        ModConfig.Instance.MinimapHeight.Value = 5000;
        Assert.Equal(1080, ModConfig.Instance.MinimapHeight.Value);
        GameHost.Near(new Vector2(300, 1080), host.Root.sizeDelta);
        GameHost.Near(new Vector2(-40, -50), host.Root.anchoredPosition);
        Assert.Equal(2, host.SpeedIcon.localScale.x);

        // Turning the mod off restores every game value at once, from the map's size and zoom to
        // the ship HUD scale.
        ModConfig.Instance.EnableMod.Value = false;
        GameHost.Near(new Vector2(200, 200), host.Root.sizeDelta);
        GameHost.Near(new Vector2(-40, -40), host.Root.anchoredPosition);
        GameHost.Near(new Vector2(-78, -78), host.Minimap.m_windMarker.anchoredPosition);
        Assert.Equal(0.01f, host.Minimap.SmallZoom);
        Assert.Equal(0.01f, host.Minimap.m_mapImageSmall.uvRect.width, 5);
        GameHost.Near(new Vector2(-271, -45), host.Hud.m_statusEffectListRoot.anchoredPosition);
        GameHost.Near(new Vector2(-140, -290), host.SpeedIcon.anchoredPosition);
        Assert.Equal(1, host.SpeedIcon.localScale.x);

        // Turning the mod back on reapplies the stored settings rather than the game's values.
        ModConfig.Instance.EnableMod.Value = true;
        GameHost.Near(new Vector2(300, 1080), host.Root.sizeDelta);
        Assert.Equal(2, host.SpeedIcon.localScale.x);
    }

    [Fact]
    public void DebugLog_FollowsEnableDebugLogs()
    {
        using var host = new GameHost();
        host.StartGame();
        Assert.DoesNotContain("[DEBUG]", host.Log);

        ModConfig.Instance.EnableDebugLogs.Value = true;
        ModConfig.Instance.MinimapWidth.Value = 300;
        Assert.Contains("[DEBUG] Layout applied: size=(300x200)", host.Log);
    }
}
