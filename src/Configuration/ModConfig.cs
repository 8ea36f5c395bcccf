/*
 * Declares the mod's settings, binds them into a BepInEx config file, and keeps one shared
 * instance reachable through Instance. Initialize must run before Instance is read. The private
 * constructor binds every entry under a numbered section and attaches value ranges to the numeric
 * ones. It then subscribes change handlers so that edits made while the game runs re-run the
 * minimap layout at once, while turning the master switch off restores the game's layout instead.
 * Two enums list the placement choices for the minimap and the ship HUD.
 */
using BepInEx.Configuration;

namespace MiniMapHeeler.Configuration
{
    internal sealed class ModConfig
    {
        /// <summary>
        /// Assigned only by Initialize, so it reads null until Plugin.Awake has called that method.
        /// </summary>
        internal static ModConfig Instance { get; private set; } = null!;

        internal ConfigEntry<bool> EnableMod = null!;
        internal ConfigEntry<float> MinimapWidth = null!;
        internal ConfigEntry<float> MinimapHeight = null!;
        internal ConfigEntry<MinimapPlacementMode> MinimapPlacement = null!;
        internal ConfigEntry<float> MinimapOffsetX = null!;
        internal ConfigEntry<float> MinimapOffsetY = null!;
        internal ConfigEntry<ShipHudPlacementMode> ShipHudPlacement = null!;
        internal ConfigEntry<float> ShipHudScale = null!;
        internal ConfigEntry<float> ShipHudOffsetX = null!;
        internal ConfigEntry<float> ShipHudOffsetY = null!;
        internal ConfigEntry<bool> EnableDebugLogs = null!;

        /// <summary>
        /// Each call builds a fresh instance and replaces the one held in Instance.
        /// </summary>
        internal static void Initialize(ConfigFile config)
        {
            Instance = new ModConfig(config);
        }

        private ModConfig(ConfigFile config)
        {
            // Defaults to true, so the layout changes apply as soon as the mod loads.
            EnableMod = Bind(config, "1 - General", "EnableMod", true,
                "Master switch to enable or disable the functionality of this mod.");

            // AcceptableValueRange makes BepInEx clamp values outside the range. For example, an
            // entry of 50 is stored as 100 and one of 3000 as 1920, before ApplyLayout reads the
            // value.
            MinimapWidth = Bind(config, "2 - Dimensions", "MinimapWidth", 200f,
                "Width of the top-corner HUD minimap in canvas UI units (native default is 200; scales with UI scale).",
                new AcceptableValueRange<float>(100f, 1920f));

            MinimapHeight = Bind(config, "2 - Dimensions", "MinimapHeight", 200f,
                "Height of the top-corner HUD minimap in canvas UI units (native default is 200; scales with UI scale).",
                new AcceptableValueRange<float>(100f, 1080f));

            // In ShiftBelowStatusEffects, the Y offset is measured from the point below the status
            // icons instead of the map's base position.
            MinimapPlacement = Bind(config, "3 - HUD Placement", "MinimapPlacement", MinimapPlacementMode.Default,
                "Default keeps the game's place. ShiftBelowStatusEffects shifts status effect icons to the right screen edge without raising them, and places the minimap below them. DetachedFreeMovement places the minimap by the offsets alone, from the screen corner.");

            // The ±1920 and ±1080 ranges let an offset move the map across a full 1920x1080 canvas
            // in either direction.
            MinimapOffsetX = Bind(config, "3 - HUD Placement", "MinimapOffsetX", 0f,
                "Horizontal offset in canvas UI units from default position.",
                new AcceptableValueRange<float>(-1920f, 1920f));

            MinimapOffsetY = Bind(config, "3 - HUD Placement", "MinimapOffsetY", 0f,
                "Vertical offset in canvas UI units from default position.",
                new AcceptableValueRange<float>(-1080f, 1080f));

            // Bound with no value range, because the enum type already limits the accepted values
            // to its named members.
            ShipHudPlacement = Bind(config, "4 - Ship HUD", "ShipHudPlacement", ShipHudPlacementMode.Default,
                "Where the ship speed icon and wind indicator go: Default keeps them where the game puts them under the minimap; BelowMinimap, LeftOfMinimap and AboveMinimap attach them to that side; the FullyDetached modes place them by the offsets alone, from the screen corner.");

            // Clamped to 0.5 through 3, so the ship HUD shrinks to half or grows to at most triple
            // the game's size.
            ShipHudScale = Bind(config, "4 - Ship HUD", "ShipHudScale", 1f,
                "Scale of the ship HUD (1 is the game's size).",
                new AcceptableValueRange<float>(0.5f, 3f));

            ShipHudOffsetX = Bind(config, "4 - Ship HUD", "ShipHudOffsetX", 0f,
                "Horizontal offset of the ship HUD in canvas UI units.",
                new AcceptableValueRange<float>(-1920f, 1920f));

            ShipHudOffsetY = Bind(config, "4 - Ship HUD", "ShipHudOffsetY", 0f,
                "Vertical offset of the ship HUD in canvas UI units.",
                new AcceptableValueRange<float>(-1080f, 1080f));

            // IsAdvanced makes ConfigurationManager list this entry only when its advanced
            // settings are shown. This entry gets no change handler because LogDebug reads the
            // value on every call.
            EnableDebugLogs = Bind(config, "9 - Debug", "EnableDebugLogs", false,
                "Enables verbose diagnostic logging in the console and Player.log.",
                customAttributes: new ConfigurationManagerAttributes
                {
                    IsAdvanced = true
                });

            // Subscriptions for immediate layout recalculations; switching the mod off gives the
            // game its own layout back.
            EnableMod.SettingChanged += (_, _) =>
            {
                // Reads Value inside the handler, so it sees the value that was just set rather
                // than the value at bind time.
                if (EnableMod.Value)
                {
                    Layout.MinimapManager.ApplyLayout();
                }
                else
                {
                    Layout.MinimapManager.RestoreDefaults();
                }
            };
            // Every layout entry triggers a full ApplyLayout. That method returns early until the
            // minimap has initialized, so changes made before the map exists are stored but not
            // drawn until then.
            MinimapWidth.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            MinimapHeight.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            MinimapPlacement.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            MinimapOffsetX.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            MinimapOffsetY.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            ShipHudPlacement.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            ShipHudScale.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            ShipHudOffsetX.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            ShipHudOffsetY.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
        }

        /// <summary>
        /// Wraps the description, the optional range and the optional attributes into one
        /// ConfigDescription. A null range leaves the value unconstrained.
        /// </summary>
        private static ConfigEntry<T> Bind<T>(
            ConfigFile configFile,
            string section,
            string key,
            T defaultValue,
            string description,
            AcceptableValueBase? acceptableValues = null,
            ConfigurationManagerAttributes? customAttributes = null)
        {
            return configFile.Bind(section, key, defaultValue,
                new ConfigDescription(description, acceptableValues, customAttributes));
        }
    }

    /// <summary>
    /// The config stores the chosen member, and its description text explains each mode.
    /// </summary>
    internal enum MinimapPlacementMode
    {
        Default,
        ShiftBelowStatusEffects,
        DetachedFreeMovement,
    }

    internal enum ShipHudPlacementMode
    {
        Default,
        BelowMinimap,
        LeftOfMinimap,
        AboveMinimap,
        FullyDetachedVertical,
        FullyDetachedHorizontal,
    }
}
