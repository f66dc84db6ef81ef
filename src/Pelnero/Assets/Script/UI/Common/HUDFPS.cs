/*
 * Shows a frames-per-second counter, recomputed every updateInterval of unscaled time. It is
 * colored red below 10, yellow below 30, and green otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;
    private int frames = 0;
    private float timeleft;
    private GUIText _guiText;

    private void Start()
    {
        timeleft = updateInterval;
        _guiText = GetComponent<GUIText>();
    }

    private void Update()
    {
        timeleft -= Time.unscaledDeltaTime;
        frames++;
        if (timeleft < 0)
        {
            // Dividing by the real elapsed time absorbs overshoot: 30 frames with timeleft at
            // -0.02 gives 30 / 0.52 ≈ 57.69.
            float fps = frames / (this.updateInterval - timeleft);
            string text = string.Format("{0:F2} FPS", fps);

            _guiText.text = text;

            if (fps < 10)
                _guiText.material.color = Color.red;
            else if (fps < 30)
                _guiText.material.color = Color.yellow;
            else
                _guiText.material.color = Color.green;

            timeleft = updateInterval;
            frames = 0;
        }
    }
}
