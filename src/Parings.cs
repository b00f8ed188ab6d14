/*
 * Switches cutting-particle emission on and off. Show emits only on contact with "DoCut" colliders
 * while the motor runs and drawing parings is enabled. The static Visible flag lets Lathe detect
 * that cutting is under way.
 */
using UnityEngine;

public class Parings : MonoBehaviour {
    public static bool Visible;
    ParticleSystem parings;
	Color color;

	void Start() {
        parings = GetComponent<ParticleSystem>();
        parings.enableEmission = false;
    }

	public void Init(Color color) {
		this.color = color;
	}

    public void Show(Collision col) {
        if (SaveStruct.Data.DrawParings == false || parings == null || Lathe.MotorOn == false || col.collider.name.StartsWith("DoCut") == false)
            return;

        Visible = true;
		parings.startColor = color;
        parings.enableEmission = true;
    }

    public void Hide() {
        if (parings == null)
            return;

        Visible = false;
        parings.enableEmission = false;
    }
}
