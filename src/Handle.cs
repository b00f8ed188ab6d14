/*
 * Handles that, once opened, are placed a fixed distance from their parent's center and slowly
 * slide back until a collision closes them. Open computes the target point and frees the
 * rigidbody, Update moves the handle toward that point while it is open, and the first collision
 * freezes the body, marks it closed and messages the receiver. The static members scan every
 * Handle in the scene to test them or reopen them together.
 */
using UnityEngine;

public class Handle : MonoBehaviour {

    public GameObject eventReceiver;
    public string functionName = "OnClosed";

    protected bool closed;

    const float maxDistance = 1.0f;

    Rigidbody rigidbodyHandle;
    Vector3 center;

    public static bool Closed {
        get {
            // Stays true when no handles exist, so an empty scene counts as closed.
            bool closed = true;
            foreach(Handle handle in FindObjectsOfType<Handle>()) {
                if(handle.closed == false) {
                    closed = false;
                    break;
                }
            }
            return closed;
        }
    }

    public static void OpenAll() {
        foreach (Handle instance in FindObjectsOfType<Handle>()) {
            instance.Open();
            instance.closed = false;
        }
    }

    public void Open() {
        Vector3 position = transform.GetComponent<Renderer>().bounds.center;
        center = transform.parent.GetComponent<Renderer>().bounds.center;
        center.Set(position.x, center.y, center.z);
        Vector3 pivotOffset = transform.position - position;
        float distanceLeft = Vector3.Distance(center, position);
        // Stops maxDistance short of the target; if the handle is already nearer, the negative
        // step moves it outward to that distance.
        distanceLeft -= maxDistance;
        transform.position = Vector3.MoveTowards(position, center, distanceLeft) + pivotOffset;
        // Shifts the target into pivot space so Update can move transform.position directly.
        center += pivotOffset;
        rigidbodyHandle.isKinematic = false;
    }

    void Start() {
        // Must be fetched before Open, which sets isKinematic.
        rigidbodyHandle = transform.GetComponent<Rigidbody>();
        Open();
    }

    void Update() {
        if (closed) return;
        // 0.1 units per second.
        float speed = Time.deltaTime * 0.1f;
        transform.position = Vector3.MoveTowards(transform.position, center, speed);
    } 

    void OnCollisionEnter(Collision col) {
        if (closed) return;
        rigidbodyHandle.isKinematic = true;
        closed = true;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) {
            eventReceiver.SendMessage(functionName, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
