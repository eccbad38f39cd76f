using UnityEngine;

public class ExplosionIfClose : MonoBehaviour
{
    public float range = 100f;
    private Transform torso;
    private Explosion explosion;
    private float counter;
    // Start is called before the first frame update
    void Start()
    {
        // Player.localPlayer must already exist when this starts.
        torso = Player.localPlayer.m_torso.transform;
        explosion = GetComponent<Explosion>();
    }

    // Update is called once per frame
    void Update()
    {
        // While the local torso is within range, Explode fires about every 0.2 s; the counter
        // keeps its value while out of range.
        if (Vector3.Distance(transform.position,torso.transform.position)<range)
        {
            counter += Time.deltaTime;
            if(counter>0.2f)
            {
                counter = 0;
                explosion.Explode();

            }
        }
    }
}
