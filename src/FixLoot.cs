using Landfall.Network;
using UnityEngine;

public class FixLoot : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        LootTAG[] tags = GetComponentsInChildren<LootTAG>();
        for (int i = 0; i < tags.Length; i++)
		{
            // The tag is removed at once rather than at frame end.
            tags[i].gameObject.AddComponent<LootTagPos>();
            DestroyImmediate(tags[i]);
        }
    }
}
