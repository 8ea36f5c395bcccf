using BepInEx.Configuration;

namespace MiniMapHeeler.Configuration
{
    /// <summary>
    /// Every setting except debug logging reapplies the layout as soon as it changes.
    /// </summary>
    internal static class ModConfig
    {
        internal static ConfigEntry<bool> EnableMod = null!;
        internal static ConfigEntry<float> MinimapWidth = null!;
        internal static ConfigEntry<float> MinimapHeight = null!;
        internal static ConfigEntry<bool> ShiftBelowStatusEffects = null!;
        internal static ConfigEntry<float> PositionOffsetX = null!;
        internal static ConfigEntry<float> PositionOffsetY = null!;
        internal static ConfigEntry<bool> EnableDebugLogs = null!;

        internal static void Initialize(ConfigFile config)
        {
            EnableMod = Bind(config, "1 - General", "EnableMod", true,
                "Master switch to enable or disable the functionality of this mod.");

            // Values outside the range are clamped by BepInEx when the entry is set.
            MinimapWidth = Bind(config, "2 - Dimensions", "MinimapWidth", 200f,
                "Width of the top-corner HUD minimap in canvas UI units (native default is 200; scales with UI scale).",
                new AcceptableValueRange<float>(100f, 1920f));

            MinimapHeight = Bind(config, "2 - Dimensions", "MinimapHeight", 200f,
                "Height of the top-corner HUD minimap in canvas UI units (native default is 200; scales with UI scale).",
                new AcceptableValueRange<float>(100f, 1080f));

            // While true, the Y offset is measured from the point below the status icons instead
            // of the map's base position.
            ShiftBelowStatusEffects = Bind(config, "3 - HUD Placement", "ShiftBelowStatusEffects", false,
                "When true, shifts status effect icons to the right screen edge without raising them, and places the minimap below them.");

            PositionOffsetX = Bind(config, "3 - HUD Placement", "PositionOffsetX", 0f,
                "Horizontal offset in canvas UI units from default position.",
                new AcceptableValueRange<float>(-1920f, 1920f));

            PositionOffsetY = Bind(config, "3 - HUD Placement", "PositionOffsetY", 0f,
                "Vertical offset in canvas UI units from default position.",
                new AcceptableValueRange<float>(-1080f, 1080f));

            // Read on every debug log call, so toggling it takes effect at once without a
            // subscription.
            EnableDebugLogs = Bind(config, "9 - Debug", "EnableDebugLogs", false,
                "Enables verbose diagnostic logging in the console and Player.log.",
                customAttributes: new ConfigurationManagerAttributes
                {
                    IsAdvanced = true
                });

            // Subscriptions for immediate layout recalculations
            EnableMod.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            MinimapWidth.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            MinimapHeight.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            ShiftBelowStatusEffects.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            PositionOffsetX.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
            PositionOffsetY.SettingChanged += (_, _) => Layout.MinimapManager.ApplyLayout();
        }

        /// <summary>
        /// Passing null for acceptable values leaves the entry without range limits.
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
}
