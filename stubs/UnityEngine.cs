// Stand-in for the Unity engine (UnityEngine), which the game ships and which cannot be had here:
// only the members that the plugin and the example call, doing their plain work in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Rendering;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static Vector2 zero => new(0, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static Vector2 Scale(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
    public static Vector2 Min(Vector2 a, Vector2 b) => new(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y));
    public static Vector2 Max(Vector2 a, Vector2 b) => new(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y));
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new(0, 0, 0);
}

/// <summary>
/// A rectangle from its lower-left corner (x, y), as the engine keeps it.
/// </summary>
public struct Rect
{
    public float x;
    public float y;
    public float width;
    public float height;

    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
    {
    }

    public Vector2 position => new(x, y);
    public Vector2 size => new(width, height);
    public float xMin => x;

    /// <summary>
    /// Setting the centre keeps the size and moves the corner.
    /// </summary>
    public Vector2 center
    {
        get => new(x + width / 2, y + height / 2);
        set
        {
            x = value.x - width / 2;
            y = value.y - height / 2;
        }
    }

    public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new(xmin, ymin, xmax - xmin, ymax - ymin);

    public static Vector2 NormalizedToPoint(Rect rectangle, Vector2 normalizedRectCoordinates) => new(
        rectangle.x + rectangle.width * normalizedRectCoordinates.x,
        rectangle.y + rectangle.height * normalizedRectCoordinates.y);

    public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
}

public static class Mathf
{
    /// <summary>
    /// Equal within a millionth of the larger value, so that float steps computed twice still match.
    /// </summary>
    public static bool Approximately(float a, float b) =>
        MathF.Abs(b - a) < MathF.Max(1e-6f * MathF.Max(MathF.Abs(a), MathF.Abs(b)), float.Epsilon * 8);

    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
}

public class Object
{
    private bool m_destroyed;

    /// <summary>
    /// False for null and for a destroyed object, as the engine's own check.
    /// </summary>
    public static implicit operator bool(Object exists) => exists is not null && !exists.m_destroyed;

    /// <summary>
    /// A destroyed GameObject takes its components along, and each gets its OnDestroy message.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (!obj)
        {
            return;
        }
        obj.m_destroyed = true;
        if (obj is GameObject gameObject)
        {
            gameObject.m_components.ForEach(Destroy);
        }
        obj.SendMessage("OnDestroy");
    }

    /// <summary>
    /// The engine calls message methods such as Awake by name, whatever their access.
    /// </summary>
    internal void SendMessage(string methodName)
    {
        GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
            ?.Invoke(this, null);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
}

public class Transform : Component
{
    public Transform parent { get; set; }
    public Vector3 position { get; set; }
    public Vector3 localScale { get; set; } = new(1, 1, 1);
}

public class RectTransform : Transform
{
    public Vector2 anchoredPosition { get; set; }
    public Vector2 sizeDelta { get; set; }
    public Vector2 pivot { get; set; } = new(0.5f, 0.5f);
}

public class MonoBehaviour : Component
{
}

public sealed class GameObject : Object
{
    internal readonly List<Component> m_components = new();

    /// <summary>
    /// A RectTransform among the components takes the place of the plain Transform, as for UI objects.
    /// </summary>
    public GameObject(string name = "GameObject", params Type[] components)
    {
        transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
        transform.gameObject = this;
        m_components.Add(transform);
    }

    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        m_components.Add(component);
        component.SendMessage("Awake");
        return component;
    }

    public bool TryGetComponent<T>(out T component)
    {
        component = m_components.OfType<T>().FirstOrDefault();
        return component is not null;
    }
}

public static class SystemInfo
{
    /// <summary>
    /// Null when the process was started with -nographics, as a dedicated server is; a test may set it.
    /// </summary>
    public static GraphicsDeviceType graphicsDeviceType { get; set; } =
        Environment.GetCommandLineArgs().Contains("-nographics") ? GraphicsDeviceType.Null : GraphicsDeviceType.Vulkan;
}
