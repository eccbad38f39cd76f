using System.Collections;
using UnityEngine;

/// <summary>
/// The main world's sub scenes, held as inactive children. Go switches them on one per frame, so
/// loading the world does not stall a single frame.
/// </summary>
public class LoadMainWorldSubScenesAsync : MonoBehaviour
{
    public void Go()
    {
        StartCoroutine(LoadSubScenes());
    }

    private IEnumerator LoadSubScenes()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
            yield return null;
        }
    }
}
