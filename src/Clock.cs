/*
 * Each frame, turns a clock hand about local X to the system time, with pointerType choosing hour,
 * minute or second.
 */
using UnityEngine;

public class Clock : MonoBehaviour {
	public PointerType pointerType = PointerType.Hour;

	void Update () {
		switch (pointerType) {
		case PointerType.Hour:
			float hourAngle = System.DateTime.Now.Hour + System.DateTime.Now.Minute / 60f;
			// Example: at 3:30, hourAngle is 3.5, so X is 90 - 30 * 3.5 = -15 degrees.
			this.transform.localEulerAngles = new Vector3(90 - 360/12f * hourAngle, 0, 0);
			break;	
		case PointerType.Minute:
			this.transform.localEulerAngles = new Vector3(90 - 360/60f * System.DateTime.Now.Minute, 0, 0);
			break;	
		case PointerType.Second:
			this.transform.localEulerAngles = new Vector3(90 - 360/60f * System.DateTime.Now.Second, 0, 0);
			break;	
		}
	}
	public enum PointerType {
		Hour, Minute, Second
	}
}
