/*
 * On roughly one frame in a thousand, Update calls FindObjectsOfType for all GameObjects a hundred
 * times in a row and keeps the last array in allObjects.
 */
using UnityEngine;

public class FindAllOBjectsAndCalculateAvaragePositionInScene : MonoBehaviour
{
    private GameObject[] allObjects;
    public Vector3 avaragePosition;
    private void Update()
    {
        int searches = 0;
        if (Random.value < 0.001f)
        {
            searches = 100;
        }
        if (searches > 0)
        {
            for (int i = 0; i < searches; i++)
            {
                allObjects = FindObjectsOfType<GameObject>();
            }
        }
    }
}
