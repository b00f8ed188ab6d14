/*
 * Clicking the ball turns on its physics and pushes it upward, provided a ray from the mouse hits
 * a collider.
 */
using UnityEngine;

public class Ball : MonoBehaviour {   
    void OnMouseDown() {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
        {
			GetComponent<Rigidbody>().isKinematic = false;
            GetComponent<Rigidbody>().AddForce(Vector3.up * 1000, ForceMode.Force);
        }
    }
}
