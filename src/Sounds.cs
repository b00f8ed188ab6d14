using UnityEngine;

/// <summary>
/// The lathe's sound effects. The hydraulic sound of the table is reached through the scene's
/// Sounds.
/// </summary>
public class Sounds : MonoBehaviour {
    public AudioSource latheStart;
    public AudioSource latheStop;
    public AudioSource latheHydraulic;

    public void LatheStart() {
        latheStart.Play();
    }

    public void LatheStop() {
        latheStop.Play();
    }

    public static void LatheHydraulicStart() {
        AudioSource hydraulic = Singleton<Sounds>.Instance.latheHydraulic;
        if (hydraulic.isPlaying == false)
            hydraulic.Play();
    }

    public static void LatheHydraulicStop() {
        Singleton<Sounds>.Instance.latheHydraulic.Stop();
    }
}
