/*
 * Maps a fraction to a color by scaling it across the palette and blending the two neighbouring
 * entries.
 */
using UnityEngine;
using System;
public class ColorChanger : MonoBehaviour {
    static Color[] colors = new Color[] { Color.red, Color.green, Color.blue, Color.yellow, Color.red };
    public static Color GetColor(float position) {
        float triggerPoint = colors.Length * position;
        int minLimit = (int)Math.Floor(triggerPoint);
        // Past the last entry this wraps to index 0. Example: 0.3 gives 1.5, which blends green
        // and blue halfway.
        int maxLimit = minLimit + 1 >= colors.Length ? 0 : minLimit + 1;
        return Color.Lerp(colors[minLimit], colors[maxLimit], triggerPoint - minLimit);
    }
}
