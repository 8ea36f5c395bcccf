// Stand-in for the engine's rendering module (UnityEngine.Rendering): the device types the plugin tells apart.
namespace UnityEngine.Rendering;

public enum GraphicsDeviceType
{
    Null,
    Vulkan,
}
