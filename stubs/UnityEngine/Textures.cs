// Stand-in for Unity's UnityEngine.Texture, RenderTexture and Sprite (rendering): plain, they hold their sizes.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; } = RenderTextureFormat.Default;

        // There is no GPU memory to allocate or free.
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    public class Sprite : Object
    {
    }
}
