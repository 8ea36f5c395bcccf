// Plays the host's part: the mod loader creates the plugin, then the game creates its HUD, small map
// and local player, and each event read from standard input is followed by one frame.
using System;
using System.Globalization;
using System.Linq;
using MiniMapHeeler;
using UnityEngine;

// Reads events as lines of space-separated words: a rejected event prints its reason and skips the
// frame. An accepted event runs the HUD's late update, recentres the map on the player only while
// the map is small, and prints the layout. When input ends or reads quit, the plugin object is
// destroyed. Invariant culture is set first so that parsed coordinates and printed numbers use a
// dot as the decimal separator.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var pluginObject = new GameObject("BepInEx_Manager");
var plugin = pluginObject.AddComponent<Plugin>();
// Set before the HUD and map exist; every frame in small mode centres the map on this player's
// position.
Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
var hud = new GameObject("Hud", typeof(RectTransform)).AddComponent<Hud>();
var minimap = new GameObject("Minimap", typeof(RectTransform)).AddComponent<Minimap>();
// Start is called by hand, so the first printed layout already shows the plugin's size and zoom.
minimap.Start();
PrintLayout();

while (Console.ReadLine() is { } line && line.Trim() != "quit")
{
    if (HandleEvent(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) is { } problem)
    {
        Console.WriteLine(problem);
        continue;
    }
    hud.LateUpdate();
    if (minimap.m_mode == Minimap.MapMode.Small)
    {
        minimap.CenterMap(Player.m_localPlayer.transform.position);
    }
    PrintLayout();
}
UnityEngine.Object.Destroy(pluginObject);
Console.WriteLine("The game closed.");

/// <summary>
/// Returns what was wrong with the event, or null once the game has taken it.
/// </summary>
string HandleEvent(string[] words)
{
    switch (words)
    {
        // A negative or non-numeric count falls through to the unknown-event message; a valid
        // count replaces the whole list, so effects 0 empties it.
        case ["effects", var text] when int.TryParse(text, out var count) && count >= 0:
            hud.m_statusEffects.Clear();
            for (var i = 0; i < count; i++)
            {
                hud.m_statusEffects.Add((RectTransform)new GameObject("StatusEffect", typeof(RectTransform)).transform);
            }
            return null;
        case ["ship", "on" or "off"]:
            hud.m_shipHudRoot.SetActive(words[1] == "on");
            return null;
        case ["zoom", "in" or "out"]:
            // With the plugin active, zooming in from 0.015 gives 0.0075, which the setter turns
            // into 0.01.
            minimap.SmallZoom = minimap.SmallZoom * (words[1] == "in" ? 0.5f : 1.5f);
            return null;
        case ["move", var x, var z] when float.TryParse(x, out var worldX) && float.TryParse(z, out var worldZ):
            Player.m_localPlayer.transform.position = new Vector3(worldX, 0, worldZ);
            return null;
        case ["map", "small" or "large"]:
            minimap.SetMapMode(words[1] == "small" ? Minimap.MapMode.Small : Minimap.MapMode.Large);
            return null;
        case ["set", var key, var value]:
            // Matched by key alone, so a key used in two sections resolves to the first one
            // enumerated.
            var definition = plugin.Config.Keys.FirstOrDefault(d => d.Key == key);
            if (definition == null)
            {
                return $"There is no setting {key}.";
            }
            try
            {
                // Only a FormatException becomes a message; any other exception from parsing ends
                // the program.
                plugin.Config[definition].SetSerializedValue(value);
                return null;
            }
            catch (FormatException)
            {
                return $"'{value}' is not a value for {key}.";
            }
        default:
            return $"Unknown event '{string.Join(' ', words)}'.";
    }
}

void PrintLayout()
{
    var root = (RectTransform)minimap.m_smallRoot.transform;
    var uv = minimap.m_mapImageSmall.uvRect;
    var speedIcon = (RectTransform)hud.m_rudder.transform.parent;
    var windIndicator = hud.m_shipWindIndicatorRoot;
    Console.WriteLine($"minimap {root.anchoredPosition} size {root.sizeDelta}, wind marker {minimap.m_windMarker.anchoredPosition}");
    Console.WriteLine($"zoom {minimap.SmallZoom:F4}, uvRect ({uv.x:F4}, {uv.y:F4}, {uv.width:F4}, {uv.height:F4})");
    Console.WriteLine($"status effects {hud.m_statusEffectListRoot.anchoredPosition}");
    Console.WriteLine(
        $"ship HUD {(hud.m_shipHudRoot.activeSelf ? "shown" : "hidden")}: speed icon {speedIcon.anchoredPosition} x{speedIcon.localScale.x:F2}, "
        + $"wind indicator {windIndicator.anchoredPosition} x{windIndicator.localScale.x:F2}");
}
