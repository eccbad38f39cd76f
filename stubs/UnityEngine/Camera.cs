// Stand-in for Unity's UnityEngine.Camera (rendering): holds its settings, draws nothing, projects points.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; }

        public float farClipPlane { get; set; } = 1000f;

        public float fieldOfView { get; set; } = 60f;

        public RenderTexture targetTexture { get; set; }

        // The screen is 1920x1080 unless the camera renders into a texture.
        public int pixelWidth => targetTexture != null ? targetTexture.width : 1920;

        public int pixelHeight => targetTexture != null ? targetTexture.height : 1080;

        // Perspective projection: pixels from the bottom left, z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float halfHeight = System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            return new Vector3((1f + p.x / halfWidth) * 0.5f * pixelWidth, (1f + p.y / halfHeight) * 0.5f * pixelHeight, p.z);
        }
    }
}
