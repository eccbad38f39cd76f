/*
 * Fires bullet copies and plays the child particle effect, starting after a 1.3 s warm-up.
 */
using UnityEngine;

public class FakeGun : MonoBehaviour
{
    public AnimationCurve shootRandomCurve;
    public float fireRate = 0.1f;
    private float counter;
    private int shotsFired = 1;
    private ParticleSystem part;
    public GameObject bullet;
    private bool go;
    // Start is called before the first frame update
    void Start()
    {
        part = GetComponentInChildren<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        counter += Time.deltaTime;
        if(!go)
        {
            if(counter> 1.3f)
            {
                go = true;
            }
            return;
        }
        if(counter>fireRate)
        {
            // The counter restarts negative by a curve value sampled at a random point, so the
            // next wait is fireRate plus that amount.
            counter = -shootRandomCurve.Evaluate(Random.value);
            if(shotsFired < 3)
            {
                // shotsFired starts at 1, so the first two shots add 0.1 s and 0.05 s of extra
                // delay.
                counter -= 0.1f / shotsFired;
            }
            Instantiate(bullet, transform.position, transform.rotation);
            part.Play();
            shotsFired++;
        }
    }
}
