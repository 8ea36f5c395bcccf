using BepInEx.Configuration;
using System;

namespace MiniMapHeeler.Configuration
{
    /// <summary>
    /// Read by name by the configuration manager UI; properties left null keep that tool's own
    /// default.
    /// </summary>
    internal class ConfigurationManagerAttributes
    {
        public bool? IsAdvanced { get; set; }
        public int? Order { get; set; }
        public bool? Browsable { get; set; }
        /// <summary>
        /// Drawer invoked by the configuration manager instead of its own control for this entry.
        /// </summary>
        public Action<ConfigEntryBase>? CustomDrawer { get; set; } = null;
    }
}
