// Stand-in for the game's own classes (global namespace, as the game's): the HUD, the small map and
// the player, with the fields and methods that the plugin reads, writes and patches, starting from
// the game's native layout. Each method that a patch targets is kept from inlining, so that every
// call reaches the patched method, as the engine's calls do.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public RectTransform m_statusEffectListRoot = Ui.Element("StatusEffects", new(-271, -45), new(32, 32));
    public float m_statusEffectSpacing = 55;
    public int m_effectsPerRow = 4;
    public List<RectTransform> m_statusEffects = new();
    public GameObject m_shipHudRoot = new("ShipHud", typeof(RectTransform));
    public GameObject m_rudder;
    public RectTransform m_shipWindIndicatorRoot;
    public Image m_shipWindIcon;

    /// <summary>
    /// The ship HUD starts hidden: the speed icon (the rudder's parent) below the small map, and the
    /// wind indicator below that with its icon 36 from its centre.
    /// </summary>
    public Hud()
    {
        m_shipHudRoot.SetActive(false);
        var speedIcon = Ui.Element("SpeedIcon", new(-140, -290), new(60, 60), m_shipHudRoot.transform);
        m_rudder = Ui.Element("Rudder", Vector2.zero, new(40, 40), speedIcon).gameObject;
        m_shipWindIndicatorRoot = Ui.Element("WindIndicator", new(-140, -350), new(80, 80), m_shipHudRoot.transform);
        m_shipWindIcon = Ui.Element("WindIcon", new(0, 36), new(24, 24), m_shipWindIndicatorRoot).gameObject.AddComponent<Image>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The game updates its HUD here every frame; the stand-in's HUD is changed by its host.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LateUpdate()
    {
    }
}

public class Minimap : MonoBehaviour
{
    public enum MapMode
    {
        None,
        Small,
        Large,
    }

    /// <summary>
    /// The world span that the map texture covers, centred on the world origin.
    /// </summary>
    private const float WorldSize = 20000;

    public static Minimap instance;
    public GameObject m_smallRoot = new("SmallRoot", typeof(RectTransform));
    public RectTransform m_windMarker;
    public RawImage m_mapImageSmall;
    public float m_smallZoom = 0.01f;
    public MapMode m_mode;
    public bool m_pinUpdateRequired;

    /// <summary>
    /// The small map hangs 40 in from the top-right corner by its own top-right corner.
    /// </summary>
    public Minimap()
    {
        var root = (RectTransform)m_smallRoot.transform;
        root.anchoredPosition = new(-40, -40);
        root.sizeDelta = new(200, 200);
        root.pivot = new(1, 1);
        m_windMarker = Ui.Element("WindMarker", new(-78, -78), new(24, 24), root);
        m_mapImageSmall = Ui.Element("MapImage", Vector2.zero, new(188, 188), root).gameObject.AddComponent<RawImage>();
    }

    public float SmallZoom
    {
        get => m_smallZoom;
        [MethodImpl(MethodImplOptions.NoInlining)]
        set => m_smallZoom = value;
    }

    public void Awake()
    {
        instance = this;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start()
    {
        m_mode = MapMode.Small;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetMapMode(MapMode mode)
    {
        m_mode = mode;
    }

    /// <summary>
    /// Shows a square of the zoom's size around the point.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CenterMap(Vector3 centerPoint)
    {
        WorldToMapPoint(centerPoint, out var mx, out var my);
        m_mapImageSmall.uvRect = new Rect(mx - m_smallZoom / 2, my - m_smallZoom / 2, m_smallZoom, m_smallZoom);
    }

    public void WorldToMapPoint(Vector3 p, out float mx, out float my)
    {
        mx = p.x / WorldSize + 0.5f;
        my = p.z / WorldSize + 0.5f;
    }
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
}

file static class Ui
{
    public static RectTransform Element(string name, Vector2 position, Vector2 size, Transform parent = null)
    {
        var element = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        element.anchoredPosition = position;
        element.sizeDelta = size;
        element.parent = parent;
        return element;
    }
}
