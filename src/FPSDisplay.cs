/*
 * Smooths frame time with an exponential moving average and draws it, with the derived frame rate,
 * near the bottom-left of the screen.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour {

    float deltaTime = 0.0f;
    string text;

    private void Update() {
        // Each frame moves the average 10% of the way toward the latest frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    }

    void OnGUI() {
        GUIStyle style = new GUIStyle();
        style.fontSize = 40;
        GUI.Label(new Rect(0, Screen.height - 50, 300, 50), text, style);
    }
}
