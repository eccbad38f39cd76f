using UnityEngine;

public class FindAllOBjectsAndCalculateAvaragePositionInScene : MonoBehaviour
{
    private GameObject[] allObjects;
    public Vector3 avaragePosition;
    private void Update()
    {
        int i = 0;
        // Roughly once per 1000 frames, repeats the full-scene search 100 times.
        if (Random.value < 0.001f)
        {
            i = 100;
        }
        if (i > 0)
        {
            for (int t = 0; t < i; t++)
            {
                allObjects = FindObjectsOfType<GameObject>();
            }
        }
    }
}
