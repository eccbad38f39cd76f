/*
 * Fix gives each child a uniform scale equal to the mean of its absolute axis scales, so (1, -2,
 * 3) becomes (2, 2, 2). It then moves the child so that its renderer's bounds centre stays where
 * it was.
 */
using UnityEngine;

public class FixUniformity : MonoBehaviour
{
    private void Fix()
	{
        for (int i = transform.childCount - 1; i >= 0; i--)
		{
            MeshRenderer rend = transform.GetChild(i).GetComponent<MeshRenderer>();
            Vector3 center = rend.bounds.center;
            float scale = (Mathf.Abs(transform.GetChild(i).localScale.x) + Mathf.Abs(transform.GetChild(i).localScale.y) + Mathf.Abs(transform.GetChild(i).localScale.z)) / 3f;
            transform.GetChild(i).localScale = Vector3.one * scale;

            transform.GetChild(i).transform.position += center - transform.GetChild(i).GetComponent<MeshRenderer>().bounds.center;
        }

    }
}
