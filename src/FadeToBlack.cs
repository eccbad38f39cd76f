/*
 * Fades an Image's alpha along a curve. Play enables the image and starts from the curve's first
 * value. Update advances time by at most 0.03 s per frame and calls Stop, which hides the image,
 * once time passes the curve's last key.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeToBlack : MonoBehaviour
{
    public AnimationCurve curve;
    public Image img;
    private float counter;
    private bool isPlaying;
    void Start()
    {

    }

    void Update()
    {
        if (!isPlaying) return;
        counter += Mathf.Clamp(Time.deltaTime,0f,0.03f);
        img.color = new Color(img.color.r, img.color.g, img.color.b, curve.Evaluate(counter));

        if(counter> curve.keys[curve.keys.Length-1].time)
		{
            Stop();
        }
    }
    public void Play()
    {
        isPlaying = true;
        counter = 0f;
        img.enabled = true;
        img.color = new Color(img.color.r, img.color.g, img.color.b, curve.Evaluate(0f));
    }
    public void Stop()
	{
        isPlaying = false;
        img.enabled = false;
    }
}
