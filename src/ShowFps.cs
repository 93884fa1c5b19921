/*
 * Shows an average frames-per-second reading in the Text on the same object, refreshed about every
 * updateInterval seconds; without a Text it disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowFps : MonoBehaviour
{
    public float updateInterval = 0.5f;
    private float accum;
    private int frames;
    private float timeleft;
    public Text guiText;
    private void Start()
    {
        guiText = GetComponent<Text>();
        if (!guiText)
        {
            enabled = false;
            return;
        }
        timeleft = updateInterval;
    }
    private void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds timeScale divided by deltaTime, so at time scale 1 a 0.02 s frame adds
        // 50.
        accum += Time.timeScale / Time.deltaTime;
        frames++;
        if (timeleft <= 0.0)
        {
            guiText.text = string.Format("{0:F2} FPS", accum / frames);

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
