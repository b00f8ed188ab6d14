using UnityEngine;

/// <summary>
/// The on-screen joystick button. A press points the table in one of 8 directions, taken from
/// where the press lands against the button's centre. With StackKeyOnPress (automatic movement) a
/// press toggles its direction and the release keeps it; otherwise the release clears it. Turning
/// StackKeyOnPress off ends the kept movement.
/// </summary>
public class Joystick : MonoBehaviour {
    public static Enum.Direction KeyCode;
    static bool stackKeyOnPress;

    public static bool StackKeyOnPress {
        get { return stackKeyOnPress; }
        set {
            stackKeyOnPress = value;
            if (value == false)
                KeyCode = Enum.Direction.None;
        }
    }

    // Counter-clockwise from the right, one per 45 degrees.
    static readonly Enum.Direction[] sectors = {
        Enum.Direction.Right, Enum.Direction.Up | Enum.Direction.Right, Enum.Direction.Up, Enum.Direction.Up | Enum.Direction.Left,
        Enum.Direction.Left, Enum.Direction.Down | Enum.Direction.Left, Enum.Direction.Down, Enum.Direction.Down | Enum.Direction.Right
    };

    void OnPress(bool pressed) {
        if (pressed == false) {
            if (StackKeyOnPress == false)
                KeyCode = Enum.Direction.None;
            return;
        }

        Vector3 offset = Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position);
        double angle = System.Math.Atan2(offset.y, offset.x) * 4 / System.Math.PI;
        Enum.Direction direction = sectors[(Mathf.RoundToInt((float)angle) + 8) % 8];
        KeyCode = StackKeyOnPress ? KeyCode ^ direction : direction;
    }
}
