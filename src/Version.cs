/// <summary>
/// This is the demo build: changing the lathe theme asks for a rewarded video.
/// </summary>
public static class Version {
    public static bool IsDemo {
        get { return true; }
    }
}
