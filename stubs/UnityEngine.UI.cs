// Stand-in for the engine's UI module (UnityEngine.UI): the two graphics whose members the plugin reads.
namespace UnityEngine.UI;

public class RawImage : MonoBehaviour
{
    /// <summary>
    /// The part of the texture shown, in 0..1 texture coordinates.
    /// </summary>
    public Rect uvRect { get; set; } = new(0, 0, 1, 1);
}

public class Image : MonoBehaviour
{
    public RectTransform rectTransform => (RectTransform)transform;
}
