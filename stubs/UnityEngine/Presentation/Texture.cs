// Stand-in for UnityEngine.Texture, Texture2D and Sprite (Unity engine, absent here): image assets are blank placeholders.
namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
    }
}
