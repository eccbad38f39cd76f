// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer, LineRenderer and Material (rendering): plain, nothing is drawn.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        // A unit mesh around the object's origin, scaled like the object.
        public Bounds bounds => new Bounds(transform.position, transform.localScale);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= m_positions.Length)
            {
                Array.Resize(ref m_positions, index + 1);
            }
            m_positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_positions[index];
        }
    }
}
