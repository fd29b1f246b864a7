using UnityEngine;
using UnityEngine.UI;


public class HUDFPS : MonoBehaviour
{

    // Attach this to a Text to make a frames/second indicator.
    //
    // It calculates frames/second over each updateInterval,
    // so the display does not keep changing wildly.
    //
    // It is also fairly accurate at very low FPS counts (<10).
    // We do this not by simply counting frames per interval, but
    // by accumulating FPS for each frame. This way we end up with
    // correct overall FPS even if the interval renders something like
    // 5.5 frames.
    public Text t;

    public float updateInterval = 0.5f;

    private float accum = 0f;
    // FPS accumulated over the interval
    private int frames = 0;
    // Frames drawn over the interval
    private float timeleft;
    // Left time for current interval

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds its own rate, scaled by timeScale. Dividing by frames later gives the
        // mean: frames of 20 ms and 30 ms add 50 + 33.3, for a mean of 41.7 FPS.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            var fps = accum / frames;
            var format = System.String.Format("{0:F2} FPS", fps);
            t.text = format;

            // Below 30 is red, 30 up to under 50 is yellow, and 50 or more is green.
            if (fps < 30)
                t.color = Color.red;
            else
            if (fps < 50)
                t.color = Color.yellow;
            else
                t.color = Color.green;
            // Resets to the full interval and drops the overshoot, so an interval can run slightly
            // past updateInterval.
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
