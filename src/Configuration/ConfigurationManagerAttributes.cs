using System;
using BepInEx.Configuration;

namespace MiniMapHeeler.Configuration;

/// <summary>
/// This class contains properties that are only useful when interacting with
/// <a href="https://github.com/BepInEx/BepInEx.ConfigurationManager">BepInEx.ConfigurationManager</a>.
///
/// It allows you to customize how a config entry would look like.
/// Properties are optional, you don't have to set them all.
/// </summary>
internal class ConfigurationManagerAttributes
{
	/// <summary>
	/// ConfigurationManager reads these properties by name from an entry's tags, so names must stay
	/// as they are. A null value leaves its default.
	/// </summary>
	public Action<ConfigEntryBase> CustomDrawer { get; set; }

	public bool? IsAdvanced { get; set; }

	public int? Order { get; set; }

	public bool? Browsable { get; set; }
}
