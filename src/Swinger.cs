/*
 * Each frame, overwrites the whole local rotation with a fixed tilt, also zeroing Y and Z.
 */
using UnityEngine;

public class Swinger : MonoBehaviour {
	void Update () {
		this.transform.localEulerAngles = new Vector3 (5, 0, 0);  //始终让组件的角度是X=5度
	}
}
