// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility (uGUI layout): the UI object's size as data.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public static class RectTransformUtility
    {
        // Nothing is drawn, so a rect is its own size in pixels, placed at the origin.
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
        {
            return new Rect(0f, 0f, rectTransform.sizeDelta.x, rectTransform.sizeDelta.y);
        }
    }
}
