/// <summary>
/// The game's shared enums.
/// </summary>
public class Enum {
    [System.Flags]
    public enum Direction { None = 0, Up = 1, Down = 2, Left = 4, Right = 8 }
}
