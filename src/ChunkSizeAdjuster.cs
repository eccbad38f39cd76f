/*
 * Holds an inspector-editable chunk size, 256 by default, and has no behaviour of its own.
 */
using UnityEngine;

public class ChunkSizeAdjuster : MonoBehaviour
{
    [SerializeField] float m_chunkSize = 256;
}
