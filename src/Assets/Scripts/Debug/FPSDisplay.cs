/*
 * Shows the frame rate in yellow at the lower right of the screen, computed from a smoothed frame
 * time that ignores time scale.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    void Start()
    {
        int width = Screen.width;
        int height = Screen.height;
        rect.width = width;
        rect.height = height;
        style.alignment = TextAnchor.LowerRight;
        style.fontSize = height * 2 / 50;
        style.normal.textColor = new Color(1.0f, 1.0f, 0.0f, 1.0f);
    }

    GUIStyle style = new GUIStyle();
    Rect rect = new Rect();

    void Update()
    {          
        // Moves the average 10% of the way toward each new frame time; at a steady 60 fps it
        // settles near 0.0167s and the label reads 60.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        float msec = deltaTime * 1000.0f;
        int fps = (int)(1.0f / deltaTime);
        GUI.Label(rect, fps.ToString(), style);
    }
}
